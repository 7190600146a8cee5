/*
 * Graph record kinds use fixed codes, and zero names no member, not even Invalid.
 */
using System;

namespace TelraNo.Trip.Obsaria
{
  [CLSCompliant(true)]
  public enum TdbGraphRecordType
  {
    Invalid = 32,
    Edge = 69,
    Vertex = 86,
  }
}
