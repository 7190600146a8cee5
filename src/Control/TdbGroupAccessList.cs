/*
 * Sends one request from the constructor for a group, named directly or through a control object,
 * and fills the list from the reply.
 */
using System;
using System.Xml;
using TelraNo.Trip.Obsaria.Utils;
using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Control
{
	/// <summary>
	/// The databases a group has access rights on.
	/// </summary>
	[CLSCompliant(true)]
	public class TdbGroupAccessList : TdbControlObjectList
	{
		public TdbGroupAccessList(TdbSession session, string groupname) : base(session, TdbInterfaceType.PHYSICAL)
		{
			XmlDocument xdoc = DOMUtils.createRequest(session, XpiNames.GroupAccessListRequest);
			xdoc.DocumentElement.SetAttribute(XpiNames.Name, groupname);
			request(xdoc, XpiNames.GroupAccessListResponse);
		}

		/// <summary>
		/// The object's Name is used as the group name.
		/// </summary>
		public TdbGroupAccessList(TdbSession session, TdbControlObject ob) : this(session, ob.Name)
		{
		}
	}
}
