/*
 * Creates a session whose base is given a GridRouter built from the given server and port.
 */
using System;
using System.Net.Sockets;

using TelraNo.Trip.Obsaria.Comms;

namespace TelraNo.Trip.Obsaria.Session
{
	[CLSCompliant(true)]
	public class TdbGridSession : TdbSession
	{
		public TdbGridSession (string server, int port) :
			base(new GridRouter(server, port))
		{
			
		}
	}
}
