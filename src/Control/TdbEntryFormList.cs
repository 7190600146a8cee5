/*
 * Lists entry forms through TdbFormatList, reporting the format type EFORM and no virtual
 * database. It can be built from the session alone or for a named database.
 */
using System;
using TelraNo.Trip.Obsaria.Utils;
using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Control
{
	[CLSCompliant(true)]
	public class TdbEntryFormList : TdbFormatList
	{
		public TdbEntryFormList(TdbSession session) : base(session, TdbInterfaceType.PHYSICAL)
		{
		}
		
		public TdbEntryFormList(TdbSession session, string db) : base(session, db, TdbInterfaceType.PHYSICAL)
		{
		}

		public TdbEntryFormList(TdbSession session, TdbControlObject ob) : this(session, ob.Name)
		{
		}
		
		public TdbEntryFormList(TdbSession session, TdbControlObjectProvider prv) : this(session, prv.ControlObject.Name)
		{
			TdbControlObject ob = prv.ControlObject;
			// This check runs only after the delegated constructor has finished. A control object
			// that is neither a database nor a thesaurus then raises INVALID_ARGUMENT carrying its
			// name.
			if (!ob.IsDatabase && !ob.IsThesaurus) {
				throw new TdbException(TdbError.INVALID_ARGUMENT, null, ob.Name);
			}
		}
		
		internal override bool HasVirtualDb
		{
			get { return false; }
		}
		
		internal override string FormatType
		{
			get { return "EFORM"; }
		}
	}
}
