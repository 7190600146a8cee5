using System;
using TelraNo.Trip.Obsaria.Comms;

namespace TelraNo.Trip.Obsaria.Pool
{
	//--------------------------------------------------------------------
	// TRIP web service based pooled session
	//--------------------------------------------------------------------
	[CLSCompliant(true)]
	public class TdbWebPooledSession : TdbPooledSession
	{
		//--------------------------------------------------------------------
		// Constructor
		//--------------------------------------------------------------------
		//
		//	PARAMS:		pool -
		//						Connection pool to manage the connection
		//						server -
		//						TRIP server host name or IP
		//
		//--------------------------------------------------------------------
		protected internal TdbWebPooledSession(TdbConnectionPool pool, String server)
			:base(pool, new WebService(server))
		{
		}

		//--------------------------------------------------------------------
		// Constructor (extended API)
		//--------------------------------------------------------------------
		//
		//	PARAMS:		pool -
		//						Connection pool to manage the connection
		//						server -
		//						TRIP server host name or IP
		//						port -
		//						HTTP/HTTPS port
		//
		//--------------------------------------------------------------------
		protected internal TdbWebPooledSession(TdbConnectionPool pool, String server, int port) 
			:base(pool, new WebService(server, port))
		{
		}
	} // TdbWebPooledSession
}
