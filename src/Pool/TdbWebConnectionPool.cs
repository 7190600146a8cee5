using System;

namespace TelraNo.Trip.Obsaria.Pool
{
	//--------------------------------------------------------------------
	// TRIP web service based unlimited instances pool implementation
	//--------------------------------------------------------------------
	[CLSCompliant(true)]
	public class TdbWebConnectionPool : TdbConnectionPool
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
		public TdbWebConnectionPool(String server, int port,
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
		public TdbWebConnectionPool(String server, int port, String inifile, int timeout,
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
			TdbWebPooledSession refSession = null;
			try
			{
			// Only server and port are passed. Any INI file and timeout stored by the extended
			// constructor are not used here.
			refSession =
				new TdbWebPooledSession(this, m_server, m_port);
			
			//throws exception in failure and
			//resources are freed via finally...
			ReturnToPool(refSession);
			bSuccess = true;
			}
			finally
			{
				if(!bSuccess && refSession != null)
				{
					refSession.Close();
					refSession = null;
				}
			}
		}
		#endregion
	} // TdbWebConnectionPool
}
