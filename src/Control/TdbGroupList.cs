/*
 * Requests a group list, optionally for one USER, with INC_PUBLIC and ALL flags. The shorter
 * constructors default to including public groups and leaving ALL false.
 */
using System;
using System.Xml;
using TelraNo.Trip.Obsaria.Utils;
using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Control
{
	[CLSCompliant(true)]
	public class TdbGroupList : TdbControlObjectList
	{
		public TdbGroupList(TdbSession session, string user, bool incPublic, bool all) : base(session, TdbInterfaceType.PHYSICAL)
		{
			XmlDocument xdoc = DOMUtils.createRequest(session, "GROUP_LIST_REQ");
			XmlElement root = xdoc.DocumentElement;
			// A null user leaves USER off entirely, which the session-only constructor relies on.
			if (user != null) {
				root.SetAttribute("USER", user);
			}
			DOMUtils.setBooleanAttr(root, "INC_PUBLIC", incPublic);
			DOMUtils.setBooleanAttr(root, "ALL", all);
			request(xdoc, "GROUP_LIST_RES");
		}

		public TdbGroupList(TdbSession session) : this(session, null, true, false)
		{
		}

		public TdbGroupList(TdbSession session, string user) : this(session, user, true, false)
		{
		}
		
		public TdbGroupList(TdbSession session, string user, bool incPublic) : this(session, user, incPublic, false)
		{
		}
	}
}
