/*
 * Member list of the group named public, a group member list with that name fixed.
 */
using System;
using TelraNo.Trip.Obsaria.Utils;
using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Control
{
	[CLSCompliant(true)]
	public class TdbPublicMemberList : TdbGroupMemberList
	{
		public TdbPublicMemberList(TdbSession session) : base(session, "public")
		{
		}
	}
}
