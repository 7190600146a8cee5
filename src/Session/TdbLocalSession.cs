/*
 * Creates a session over a LocalConnection and reports its server name as the fixed string
 * localhost.
 */
using System;
using System.Net.Sockets;

using TelraNo.Trip.Obsaria.Comms;

namespace TelraNo.Trip.Obsaria.Session
{
	[CLSCompliant(true)]
	public class TdbLocalSession : TdbSession
	{
		public TdbLocalSession () :
			base(new LocalConnection())
		{
		}

		internal override string ServerName
		{
			get {
				return "localhost";
			}
		}
	}
}
