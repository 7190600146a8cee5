/*
 * Integrity actions are coded from one to five, and Undefined is zero, so an unset value reads as
 * Undefined.
 */
using System;

namespace TelraNo.Trip.Obsaria.Database
{
  [CLSCompliant(true)]
  public enum TdbIntegrityType
  {
    Undefined     = 0,
    Restrict      = 1,
    Cascade       = 2,
    NoAction      = 3,
    SetNull       = 4,
    SetDefault    = 5,
  }
}
