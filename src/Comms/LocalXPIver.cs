/*
 * Tags the local XPI versions as short codes, with TripXPI stored as minus one.
 */
namespace TelraNo.Trip.Obsaria.Comms
{
  internal enum LocalXPIver : short
  {
    XPI = 0x0001,
    Unknown = 0x0000,
    TripXPI = -1,
  }
}
