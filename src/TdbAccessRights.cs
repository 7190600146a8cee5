using System;

namespace TelraNo.Trip.Obsaria
{
  /// <summary>
  /// Database access rights.
  /// </summary>
  [CLSCompliant(true)]
  public enum TdbAccessRights
  {
    /// <summary>
    /// Zero is the default value of the enum, so an unset field reads as None.
    /// </summary>
    None  = 0,
    Selected = 1,
    All = 2,
  }
}
