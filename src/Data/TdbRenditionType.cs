/*
 * DefaultRendition is zero, and the other kinds count up from 100, so TripXmlExport is 102.
 */
using System;

namespace TelraNo.Trip.Obsaria.Data
{
  [CLSCompliant(true)]
  public enum TdbRenditionType
  {
		DefaultRendition = 0,
		BasicHTML = 100,
		MimeEncodedHTML,
		TripXmlExport
  }
}
