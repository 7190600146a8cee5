/*
 * Builds a base-list request with TYPE set to CLASSES and sends it while constructing, through the
 * inherited request step.
 */
using System;
using System.Xml;
using TelraNo.Trip.Obsaria.Utils;
using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Control
{
	[CLSCompliant(true)]
	public class TdbClassificationSchemesList : TdbControlObjectList
	{
		public TdbClassificationSchemesList(TdbSession session) : base(session, TdbInterfaceType.PHYSICAL)
		{
			XmlDocument xdoc = DOMUtils.createRequest(session, "BASE_LIST_REQ");
			xdoc.DocumentElement.SetAttribute("TYPE", "CLASSES");
			request(xdoc, "BASE_LIST_RES");
		}
	}
}
