/*
 * Defines a form type that always uses the physical interface, reports no virtual database and
 * identifies itself by the form type EFORM.
 */
using System;
using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Forms
{
	[CLSCompliant(true)]
	public class TdbEntryForm : TdbFormat
	{
		public TdbEntryForm(TdbSession session)
			: base(session, TdbInterfaceType.PHYSICAL)
		{
		}

		public TdbEntryForm(TdbSession session, TdbControlObject ob)
			: base(session, ob, TdbInterfaceType.PHYSICAL)
		{
		}

		internal override bool HasVirtualDb => false;


        internal override string FormType => "EFORM";
    }
}
