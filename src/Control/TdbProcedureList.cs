/*
 * Requests the procedures of a user or group, sent as the OWNER attribute. The control object and
 * provider overloads pass on only the object's name.
 */
using System;
using System.Xml;
using TelraNo.Trip.Obsaria.Utils;
using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Control
{
	[CLSCompliant(true)]
	public class TdbProcedureList : TdbControlObjectList
	{
		public TdbProcedureList(TdbSession session, string userOrGroup) : base(session, TdbInterfaceType.PHYSICAL)
		{
			XmlDocument xdoc = DOMUtils.createRequest(session, "PROC_LIST_REQ");
			xdoc.DocumentElement.SetAttribute("OWNER", userOrGroup);
			request(xdoc, "PROC_LIST_RES");
		}

		public TdbProcedureList(TdbSession session, TdbControlObject ob) : this(session, ob.Name)
		{
		}
		
		public TdbProcedureList(TdbSession session, TdbControlObjectProvider prv) : this(session, prv.ControlObject.Name)
		{
		}
	}
}
