using System;
using TelraNo.Trip.Obsaria.Comms;

namespace TelraNo.Trip.Obsaria.Pool
{
	//--------------------------------------------------------------------
	// TRIP server based pooled session
	//--------------------------------------------------------------------
	[CLSCompliant(true)]
	public class TdbTripNetPooledSession : TdbPooledSession
	{
		//--------------------------------------------------------------------
		// Constructor
		//--------------------------------------------------------------------
		//
		//	PARAMS:		pool -
		//						Connection pool to manage the connection
		//						server -
		//						TRIP server host name or IP
		//						port -
		//						TRIP server port
		//
		//--------------------------------------------------------------------
		protected internal TdbTripNetPooledSession(TdbConnectionPool pool, String server, int port)
			:base(pool, new TRIPnet(server, port))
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
		//						TRIP server port
		//						inifile -
		//						INI-file
		//						timeout -
		//						Socket timeout
		//
		//--------------------------------------------------------------------
		protected internal TdbTripNetPooledSession(TdbConnectionPool pool, String server, int port,
		                                 String inifile, int timeout)
			:base(pool, new TRIPnet(server, port, inifile, timeout))
		{
		}
	} // TdbTripNetPooledSession
}
