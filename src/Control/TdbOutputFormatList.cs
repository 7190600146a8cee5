/*
 * Lists output formats through TdbFormatList, reporting the format type REPORT and no virtual
 * database. The constructors mirror the entry form list, except that the provider form makes no
 * database or thesaurus check.
 */
using System;
using TelraNo.Trip.Obsaria.Utils;
using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Control
{
	[CLSCompliant(true)]
	public class TdbOutputFormatList : TdbFormatList
	{
		public TdbOutputFormatList(TdbSession session) : base(session, TdbInterfaceType.PHYSICAL)
		{
		}
		
		public TdbOutputFormatList(TdbSession session, string db) : base(session, db, TdbInterfaceType.PHYSICAL)
		{
		}

		public TdbOutputFormatList(TdbSession session, TdbControlObject ob) : this(session, ob.Name)
		{
		}
		
		public TdbOutputFormatList(TdbSession session, TdbControlObjectProvider prv) : this(session, prv.ControlObject.Name)
		{
		}
		
		internal override bool HasVirtualDb
		{
			get { return false; }
		}
		
		internal override string FormatType
		{
			get { return "REPORT"; }
		}
	}
}
