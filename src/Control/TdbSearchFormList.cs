/*
 * Lists search forms for the session, passing a null database to TdbFormatList and reporting
 * format type SFORM with a virtual database.
 */
using System;
using TelraNo.Trip.Obsaria.Utils;
using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Control
{
	[CLSCompliant(true)]
	public class TdbSearchFormList : TdbFormatList
	{
		public TdbSearchFormList(TdbSession session) : base(session, null, TdbInterfaceType.PHYSICAL)
		{
		}
		
		internal override bool HasVirtualDb
		{
			get { return true; }
		}
		
		internal override string FormatType
		{
			get { return "SFORM"; }
		}
	}
}
