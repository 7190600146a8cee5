/*
 * Names the kernel window kinds as codes from zero to six, with Undefined as the zero default.
 */
using System;

namespace TelraNo.Trip.Obsaria.Ccl
{
  [CLSCompliant(true)]
  public enum TdbKernelWindowType
  {
    Undefined   = 0,
    Show        = 1,
    Expand      = 2,
    Display     = 3,
    History     = 4,
    SysInfo     = 5,
    PrintLocal  = 6
  }
}
