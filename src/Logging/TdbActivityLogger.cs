/*
 * Defines a logger contract that takes a prefix string and an XML document on each call.
 */
using System;
using System.Xml;

namespace TelraNo.Trip.Obsaria.Logging
{
  [CLSCompliant(true)]
	public interface TdbActivityLogger
	{
		void WriteLog( string prefix, XmlDocument doc );
	}
}
