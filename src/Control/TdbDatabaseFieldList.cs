/*
 * Requests the field list of a database with a HEADONLY flag and optional TYPE child elements
 * carrying type numbers. One constructor takes a single type and another takes a collection. The
 * three shortest constructors pass 0 and false, so they send no TYPE element and HEADONLY false.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Collections;
using TelraNo.Trip.Obsaria.Utils;
using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Control
{
	[CLSCompliant(true)]
	public class TdbDatabaseFieldList : TdbControlObjectList
	{
		public TdbDatabaseFieldList(TdbSession session, string db, int type, bool headonly) : base(session, TdbInterfaceType.PHYSICAL)
		{
			XmlDocument xdoc = DOMUtils.createRequest(session, "FIELD_LIST_REQ");
			XmlElement root = xdoc.DocumentElement;
			root.SetAttribute("NAME", db);
			DOMUtils.setBooleanAttr(root, "HEADONLY", headonly);
			// A type of zero or less adds no TYPE element, so 0 means no type restriction.
			if (type > 0) {
				XmlElement typeElem = xdoc.CreateElement("TYPE");
				DOMUtils.setIntegerAttr(typeElem, "VALUE", type);
				root.AppendChild(typeElem);
			}
			request(xdoc, "FIELD_LIST_RES");
		}

		public TdbDatabaseFieldList(TdbSession session, string db, ICollection<int> types, bool headonly) : base(session, TdbInterfaceType.PHYSICAL)
		{
			XmlDocument xdoc = DOMUtils.createRequest(session, "FIELD_LIST_REQ");
			XmlElement root = xdoc.DocumentElement;
			root.SetAttribute("NAME", db);			
			DOMUtils.setBooleanAttr(root, "HEADONLY", headonly);
			// A null collection, or one holding only non-positive values, sends no TYPE element.
			// For example, {3, 0, 7} appends two elements, with VALUE 3 and then VALUE 7.
			if (types != null) {
				foreach (int type in types) {
					if (type > 0) {
						XmlElement typeElem = xdoc.CreateElement("TYPE");
						DOMUtils.setIntegerAttr(typeElem, "VALUE", type);
						root.AppendChild(typeElem);
					}
				}
			}
			request(xdoc, "FIELD_LIST_RES");
		}
		
		public TdbDatabaseFieldList(TdbSession session, string db) : this(session, db, 0, false)
		{
		}
		
		public TdbDatabaseFieldList(TdbSession session, TdbControlObject obj) : this(session, obj.Name, 0, false)
		{
		}
		
		public TdbDatabaseFieldList(TdbSession session, TdbControlObjectProvider prv) : this(session, prv.ControlObject.Name, 0, false)
		{
		}
	}
}
