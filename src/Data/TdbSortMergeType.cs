/*
 * Lists the sort merge choices: Default is zero, Merge is one and NoMerge is two.
 */
using System;

namespace TelraNo.Trip.Obsaria.Data
{
  [CLSCompliant(true)]
  public enum TdbSortMergeType
  {
    Default = 0,
    Merge,
    NoMerge
  }
}
