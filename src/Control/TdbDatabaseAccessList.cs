/*
 * Requests the access list of one database, named either directly or through a control object or
 * provider. The last two constructors only take the object's name and delegate to the string form.
 */
using System;
using System.Xml;
using TelraNo.Trip.Obsaria.Utils;
using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Control
{
	[CLSCompliant(true)]
	public class TdbDatabaseAccessList : TdbControlObjectList
	{
		public TdbDatabaseAccessList(TdbSession session, string dbname) : base(session, TdbInterfaceType.PHYSICAL)
		{
			XmlDocument xdoc = DOMUtils.createRequest(session, "BASE_ACCESS_LIST_REQ");
			xdoc.DocumentElement.SetAttribute("NAME", dbname);
			request(xdoc, "BASE_ACCESS_LIST_RES");
		}

		public TdbDatabaseAccessList(TdbSession session, TdbControlObject db) : this(session, db.Name)
		{
		}
		
		public TdbDatabaseAccessList(TdbSession session, TdbControlObjectProvider prv) : this(session, prv.ControlObject.Name)
		{
		}
	}
}
