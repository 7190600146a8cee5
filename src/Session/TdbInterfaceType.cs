/*
 * Interface kinds are bit flags: PHYSICAL is LOCAL, NET and WEB combined (0x7), and ANY adds GRID
 * (0xF).
 */
using System;

namespace TelraNo.Trip.Obsaria.Session
{
  [CLSCompliant(true)]
	public enum TdbInterfaceType
  {
    LOCAL      = 0x1,
    NET        = 0x2,
    WEB        = 0x4,
    GRID       = 0x8,
    PHYSICAL   = 0x7,
    ANY       = 0xF,
  }
}
