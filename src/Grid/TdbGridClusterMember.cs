using System;
using TelraNo.Trip.Obsaria.Control;

namespace TelraNo.Trip.Obsaria.Grid
{
	//--------------------------------------------------------------------
	// Grid cluster member context
	//--------------------------------------------------------------------
	[CLSCompliant(true)]
	public class TdbGridClusterMember
	{
		// Context
		private String	m_host;		// Host name
		private String	m_name;		// Cluster member name
		/// <summary>
		/// 0 means physical, which is the default for the host/name constructor, and 1 means
		/// replica set.
		/// </summary>
		private int		m_type;		// Cluster member type (physical or replica set)

		#region Public interface

		//--------------------------------------------------------------------
		// Constructor for physical members
		//--------------------------------------------------------------------
		//
		//	PARAMS:		host -
		//						Host name
		//						name -
		//						Cluster member name
		//
		//--------------------------------------------------------------------
		public TdbGridClusterMember(String host, String name)
		{
			m_host = host;
			m_name = name;
		}

		//--------------------------------------------------------------------
		// Constructor for replica sets
		//--------------------------------------------------------------------
		//
		//	PARAMS:		name -
		//						Cluster member name
		//
		//--------------------------------------------------------------------
		public TdbGridClusterMember(String name)
		{
			m_type = 1;
			m_name = name;
			// Replica sets store a placeholder host. Host then returns null for them, and Equals
			// still compares it.
			m_host = "(none)";
		}

		//--------------------------------------------------------------------
		// Copy constructor
		//--------------------------------------------------------------------
		//
		//	PARAMS:		src -
		//						Source member
		//
		//--------------------------------------------------------------------
		public TdbGridClusterMember(TdbGridClusterMember src)
		{
			m_type = src.m_type;
			m_host = src.m_host;
			m_name = src.m_name;
		}

		//--------------------------------------------------------------------
		// Is physical cluster member?
		//--------------------------------------------------------------------
		//
		//	RETURNS:	TRUE -
		//						Is a physical cluster member
		//
		//--------------------------------------------------------------------
		public bool IsPhysical
		{
			get { return m_type == 0; }
		}

		//--------------------------------------------------------------------
		// Is a replica set cluster member?
		//--------------------------------------------------------------------
		//
		//	RETURNS:	TRUE -
		//						Is a replica set cluster member
		//
		//--------------------------------------------------------------------
		public bool IsReplicaSet
		{
			get { return m_type == 1; }
		}

		//--------------------------------------------------------------------
		// Gets and sets the cluster member name
		//--------------------------------------------------------------------
		//
		//	RETURNS:	String -
		//						The cluster member name
		//
		//--------------------------------------------------------------------
		public String Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		//--------------------------------------------------------------------
		// Gets and sets the host name or address
		//--------------------------------------------------------------------
		//
		//	RETURNS:	String -
		//						The host name or address
		//
		//--------------------------------------------------------------------
		public String Host
		{
			// For replica sets the getter returns null and the setter ignores new values, so the
			// placeholder never changes.
			get { return m_type == 0 ? m_host : null; }
			set
			{
				if (m_type == 0)
					m_host = value;
			}
		}
		#endregion // Public interface

		#region Internal interface

		//--------------------------------------------------------------------
		// More or less standard Equals() & GetHashCode() implementations
		//--------------------------------------------------------------------
		public override bool Equals(Object obj)
		{
			TdbGridClusterMember other = obj as TdbGridClusterMember;
			// Equality compares type, name and host. A null name or host on this instance throws
			// NullReferenceException.
			return (other != null && m_type == other.m_type && m_name.Equals(other.m_name) && m_host.Equals(other.m_host));
		}

		public override int GetHashCode()
		{
			// Built from the same fields as Equals, so equal members hash alike.
			return HashCode.Combine(m_type, m_name, m_host);
		}

		#endregion // Internal interface
	} // TdbGridClusterMember
}
