/*
 * Access list of the group named public, built by passing that fixed name to the group access
 * list.
 */
using System;
using TelraNo.Trip.Obsaria.Utils;
using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Control
{
	[CLSCompliant(true)]
	public class TdbPublicAccessList : TdbGroupAccessList
	{
		public TdbPublicAccessList(TdbSession session) : base(session, "public")
		{
		}
	}
}
