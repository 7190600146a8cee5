using System;
using System.Xml;
using TelraNo.Trip.Obsaria.Utils;
using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Control
{
	/// <summary>
	/// The forms of one type (output formats, entry forms or search forms) of a database.
	/// </summary>
	[CLSCompliant(true)]
	public abstract class TdbFormatList : TdbControlObjectList
	{
		/// <summary>
		/// An empty list; <see cref="Get(string)"/> fills it.
		/// </summary>
		protected TdbFormatList(TdbSession session, TdbInterfaceType type) : base(session, type)
		{
		}

		protected TdbFormatList(TdbSession session, string db, TdbInterfaceType type) : base(session, type)
		{
			Get(db);
		}

		/// <summary>
		/// Forms of this type belong to no database.
		/// </summary>
		internal abstract bool HasVirtualDb { get; }

		internal abstract string FormatType { get; }

		/// <summary>
		/// Replaces the list with the forms of the database.
		/// </summary>
		public void Get(string database)
		{
			Clear();
			XmlDocument xdoc = DOMUtils.createRequest(this.Session, XpiNames.FormatListRequest);
			xdoc.DocumentElement.SetAttribute(XpiNames.Type, FormatType);
			if (!HasVirtualDb && database != null) {
				xdoc.DocumentElement.SetAttribute(XpiNames.Database, database);
			}
			request(xdoc, XpiNames.FormatListResponse);
		}
	}
}
