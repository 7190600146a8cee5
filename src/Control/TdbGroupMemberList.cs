/*
 * Sends the same GROUP_LIST request as the group list, but with a NAME attribute holding the group
 * name instead of USER and flags. The overloads take that name from a control object or provider.
 */
using System;
using System.Xml;
using TelraNo.Trip.Obsaria.Utils;
using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Control
{
	[CLSCompliant(true)]
	public class TdbGroupMemberList : TdbControlObjectList
	{
		public TdbGroupMemberList(TdbSession session, string groupname) : base(session, TdbInterfaceType.PHYSICAL)
		{
			XmlDocument xdoc = DOMUtils.createRequest(session, "GROUP_LIST_REQ");
			xdoc.DocumentElement.SetAttribute("NAME", groupname);
			request(xdoc, "GROUP_LIST_RES");
		}

		public TdbGroupMemberList(TdbSession session, TdbControlObject group) : this(session, group.Name)
		{
		}
		
		public TdbGroupMemberList(TdbSession session, TdbControlObjectProvider prv) : this(session, prv.ControlObject.Name)
		{
		}
	}
}
