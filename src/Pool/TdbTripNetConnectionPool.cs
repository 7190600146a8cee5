using System;

namespace TelraNo.Trip.Obsaria.Pool
{
	//--------------------------------------------------------------------
	// TRIP server based unlimited instances pool implementation
	//--------------------------------------------------------------------
	[CLSCompliant(true)]
	public class TdbTripNetConnectionPool : TdbConnectionPool
	{
		// Config file parameters
		private String	m_server;
		private String	m_inifile;
		private int		m_port;
		private int		m_timeout;

		//--------------------------------------------------------------------
		// Constructor
		//--------------------------------------------------------------------
		//
		//	PARAMS:		server -
		//						Server name
		//						port -
		//						Connection port
		//						username -
		//						User name
		//						password -
		//						Password
		//						lang -
		//						Login language
		//						stepping -
		//						Pool stepping
		//
		//--------------------------------------------------------------------
		public TdbTripNetConnectionPool(String server, int port,
		                                String username, String password,
		                                TdbLanguage lang, int stepping)
			:base(username, password, lang, stepping)
		{
			m_server = server;
			m_port = port;
		}

		//--------------------------------------------------------------------
		// Constructor (extended API)
		//--------------------------------------------------------------------
		//
		//	PARAMS:		server -
		//						Server name
		//						port -
		//						Connection port
		//						inifile -
		//						INI-file
		//						timeout -
		//						Socket timeout
		//						username -
		//						User name
		//						password -
		//						Password
		//						lang -
		//						Login language
		//						stepping -
		//						Pool stepping
		//
		//--------------------------------------------------------------------
		public TdbTripNetConnectionPool(String server, int port, String inifile, int timeout,
		                                String username, String password,
		                                TdbLanguage lang, int stepping)
			:base(username, password, lang, stepping)
		{
			m_server = server;
			m_port = port;
			m_inifile = inifile;
			m_timeout = timeout;
		}

		

		#region Implementation

		//--------------------------------------------------------------------
		// Create new connection and add to pool
		//--------------------------------------------------------------------
		override protected internal void AddToPool()
		{
			bool bSuccess = false;
			TdbPooledSession refSession = null;
			try
			{
			// The extended constructor is used when either an INI file or a positive timeout was
			// given. Otherwise the plain host/port form is used.
			if((m_inifile != null && m_inifile.Length > 0) || m_timeout > 0)
			{
				refSession =
					new TdbTripNetPooledSession(this, m_server, m_port, m_inifile, m_timeout);
			}
			else
			{
				refSession =
					new TdbTripNetPooledSession(this, m_server, m_port);
			}
		
			//throws exception in failure and
			//resources are freed via finally...

			ReturnToPool(refSession);
			// Set only after the session reached the pool. Any earlier exception makes the finally
			// block close the half-built session.
			bSuccess = true;
			}
			finally
			{
				// On failure the new connection is closed and removed rather than left logged in
				// outside the pool.
				if(!bSuccess && refSession != null)
				{
					refSession.Close();
					refSession = null;
				}
			}
		}
		#endregion
	} // TdbTripNetConnectionPool
}
