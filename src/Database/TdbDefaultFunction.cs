/*
 * Lists the default functions as codes from zero to four, with NoFunction as the zero default.
 */
using System;

namespace TelraNo.Trip.Obsaria.Database
{
  [CLSCompliant(true)]
  public enum TdbDefaultFunction
  {
    NoFunction    = 0,
    Username      = 1,
    CommitDate    = 2,
    CommitTime    = 3,
    CommitTStamp  = 4
  }
}
