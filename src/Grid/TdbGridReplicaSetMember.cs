/*
 * A value pair of host and name identifying one member of a grid replica set. It has a copy
 * constructor and ordinal, case-sensitive equality over both strings, and the hash is built from
 * the same two fields.
 */
using System;

namespace TelraNo.Trip.Obsaria.Grid
{
    [CLSCompliant(true)]
    public class TdbGridReplicaSetMember
    {
        private string  m_host;
        private string  m_name;

        public
        TdbGridReplicaSetMember(string host, string name)
        {
            m_host      = host;
            m_name      = name;
        }

        public
        TdbGridReplicaSetMember(TdbGridReplicaSetMember src)
        {
            // Copies both strings from the source. A null source throws NullReferenceException.
            m_host      = src.m_host;
            m_name      = src.m_name;
        }
	
        public string Name
        {
            get
            {
                return m_name;
            }

            set
            {
                m_name = value;
            }
        }

        public string Host
        {
            get
            {
                return m_host;
            }

            set
            {
                m_host = value;
            }
        }

        public override bool 
        Equals(object obj)
        {
            TdbGridReplicaSetMember other = obj as TdbGridReplicaSetMember;
            // The name is compared before the host. Both are called on this side, so a null field
            // here throws, while a null field on the other side only compares unequal.
            return other != null &&
                   this.m_name.Equals(other.m_name) &&
                   this.m_host.Equals(other.m_host);
        }

        public override int 
        GetHashCode()
        {
            // Built from the same fields as Equals, so equal members hash alike.
            return HashCode.Combine(m_host, m_name);
        }
    }
}
