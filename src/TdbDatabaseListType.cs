using System;

namespace TelraNo.Trip.Obsaria
{
  /// <summary>
  /// Members after Default take implicit values, so NoBaf is 1 and NoCounts is 2; reordering them
  /// changes those values.
  /// </summary>
  [CLSCompliant(true)]
  public enum TdbDatabaseListType
  {
    /// <summary>Returns all available databases</summary>
    Default = 0,
    /// <summary>Exclude BAF (EntryForm) Databases</summary>
    NoBaf,
    /// <summary>Exclude Element and Record count</summary>
    NoCounts
  }
}
