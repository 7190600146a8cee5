/*
 * Lists the extended database kinds as codes from zero to four, with Any as the zero default.
 */
using System;

namespace TelraNo.Trip.Obsaria
{
  [CLSCompliant(true)]
  public enum TdbExtendedDatabaseType
  {
    Any = 0,
    User,
    Demonstration,
    System,
    ClassificationContainer
  }
}
