/*
 * Requests the access list of one user, sent as the NAME attribute. The second constructor also
 * sets ALL from includeGroups, while the others leave ALL unset. The control object and provider
 * overloads pass on only the name.
 */
using System;
using System.Xml;
using TelraNo.Trip.Obsaria.Utils;
using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Control
{
	[CLSCompliant(true)]
	public class TdbUserAccessList : TdbControlObjectList
	{
		public TdbUserAccessList(TdbSession session, string username) : base(session, TdbInterfaceType.PHYSICAL)
		{
			XmlDocument xdoc = DOMUtils.createRequest(session, "USER_ACCESS_LIST_REQ");
			xdoc.DocumentElement.SetAttribute("NAME", username);
			request(xdoc, "USER_ACCESS_LIST_RES");
		}

		public TdbUserAccessList(TdbSession session, string username, bool includeGroups) : base(session, TdbInterfaceType.PHYSICAL)
		{
			XmlDocument xdoc = DOMUtils.createRequest(session, "USER_ACCESS_LIST_REQ");
			xdoc.DocumentElement.SetAttribute("NAME", username);
			// False is still written as F, so this request differs from the single-name form,
			// which omits ALL entirely.
			xdoc.DocumentElement.SetAttribute("ALL", includeGroups ? "T" : "F");
			request(xdoc, "USER_ACCESS_LIST_RES");
		}

		public TdbUserAccessList(TdbSession session, TdbControlObject ob) : this(session, ob.Name)
		{
		}
		
		public TdbUserAccessList(TdbSession session, TdbControlObjectProvider prv) : this(session, prv.ControlObject.Name)
		{
		}
	}
}
