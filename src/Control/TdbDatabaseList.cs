/*
 * Requests a list of databases, either restricted to a category or narrowed to one name.
 * AddExtendedType turns the category into the TYPE attribute, and the NO_BAF and NO_COUNTS flags
 * are written as T or F. m_name holds the requested name and drives shouldIncludeObject. A
 * name-based list therefore keeps only returned objects whose name matches case-insensitively,
 * while category-based lists set it empty and keep everything.
 */
using System;
using System.Xml;
using TelraNo.Trip.Obsaria.Utils;
using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Control
{
	[CLSCompliant(true)]
	public class TdbDatabaseList : TdbControlObjectList
	{
		/// <summary>
		/// Empty for category lists, which switches the name filter off.
		/// </summary>
		private string m_name;
		
		public TdbDatabaseList(TdbSession session) : this(session, TdbExtendedDatabaseType.Any)
		{
		}
		
		public TdbDatabaseList(TdbSession session, TdbExtendedDatabaseType type) : base(session, TdbInterfaceType.PHYSICAL)
		{
			m_name = "";
			XmlDocument xdoc = DOMUtils.createRequest(session, "BASE_LIST_REQ");
			AddExtendedType(xdoc.DocumentElement, type);
			request(xdoc, "BASE_LIST_RES");
		}

		public TdbDatabaseList(TdbSession session, TdbExtendedDatabaseType type, bool nobaf) : base(session, TdbInterfaceType.PHYSICAL)
		{
			m_name = "";
			XmlDocument xdoc = DOMUtils.createRequest(session, "BASE_LIST_REQ");
			AddExtendedType(xdoc.DocumentElement, type);
			// False is still written explicitly as F, unlike the listType constructor, which only
			// ever writes T.
			xdoc.DocumentElement.SetAttribute("NO_BAF", nobaf ? "T" : "F");
			request(xdoc, "BASE_LIST_RES");
		}

		public TdbDatabaseList(TdbSession session, TdbExtendedDatabaseType dbType, TdbDatabaseListType listType) : base(session, TdbInterfaceType.PHYSICAL)
		{
			m_name = "";
			XmlDocument xdoc = DOMUtils.createRequest(session, "BASE_LIST_REQ");
			// Any is skipped here, although AddExtendedType would write nothing for it anyway.
			if (dbType != TdbExtendedDatabaseType.Any) {
				AddExtendedType(xdoc.DocumentElement, dbType);
			}
			
			// At most one of the two flags is set, always as T; any other list type adds neither.
			if (listType == TdbDatabaseListType.NoCounts) {
				xdoc.DocumentElement.SetAttribute("NO_COUNTS", "T");
			} else if (listType == TdbDatabaseListType.NoBaf) {
				xdoc.DocumentElement.SetAttribute("NO_BAF", "T");
			}
			request(xdoc, "BASE_LIST_RES");
		}
		
		public TdbDatabaseList(TdbSession session, string name) : base(session, TdbInterfaceType.PHYSICAL)
		{
			m_name = name;
			XmlDocument xdoc = DOMUtils.createRequest(session, "BASE_LIST_REQ");
			xdoc.DocumentElement.SetAttribute("NAME", name);
			request(xdoc, "BASE_LIST_RES");
		}

		public TdbDatabaseList(TdbSession session, string name, bool nobaf) : base(session, TdbInterfaceType.PHYSICAL)
		{
			m_name = name;
			XmlDocument xdoc = DOMUtils.createRequest(session, "BASE_LIST_REQ");
			xdoc.DocumentElement.SetAttribute("NAME", name);
			xdoc.DocumentElement.SetAttribute("NO_BAF", nobaf ? "T" : "F");
			request(xdoc, "BASE_LIST_RES");
		}

		internal static void AddExtendedType(XmlElement elem, TdbExtendedDatabaseType type)
		{
			// Any returns early. A value matching none of the branches leaves t empty, so no TYPE
			// attribute is written.
			string t = "";
			if (type == TdbExtendedDatabaseType.Any) {
				return;
			} else if (type == TdbExtendedDatabaseType.User) {
				t = "USER";
			} else if (type == TdbExtendedDatabaseType.Demonstration) {
				t = "DEMO";
			} else if (type == TdbExtendedDatabaseType.System) {
				t = "SYSTEM";
			} else if (type == TdbExtendedDatabaseType.ClassificationContainer) {
				t = "CLASSES";
			}
			
			if (t.Length > 0) {
				elem.SetAttribute("TYPE", t);
			}			
		}
		
		internal override bool shouldIncludeObject(TdbControlObject ob)
		{
			// For example, m_name "Docs" keeps an object named "DOCS" and drops one named "Docs2".
			return (m_name.Length <= 0) || m_name.Equals(ob.Name, StringComparison.InvariantCultureIgnoreCase);
		}
	}
}
