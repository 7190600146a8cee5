/*
 * Lists three data formats with implicit codes: TFORM is 0, RAW is 1 and ELEMENT is 2.
 */
using System;

namespace TelraNo.Trip.Obsaria.Data
{
  [CLSCompliant(true)]
  public enum TdbDataFormat
  {
    TFORM,
    RAW,
    ELEMENT
  }
}
