/*
 * A value pair naming the database and cluster of one grid host publication. Equality compares
 * both strings ordinally and case-sensitively, and the hash uses the same two fields, so the type
 * works for list lookups and as a dictionary key.
 */
using System;

namespace TelraNo.Trip.Obsaria.Grid
{
    [CLSCompliant(true)]
    public class TdbGridHostPublication
    {
        // The database
        private string m_db;
        // The cluster
        private string m_cluster;

        public
        TdbGridHostPublication(string database, string cluster)
        {
            m_db          = database;
            m_cluster     = cluster;
        }
	
        public
        TdbGridHostPublication(TdbGridHostPublication src)
        {
            // Reads the source's private fields directly. A null source throws
            // NullReferenceException.
            m_db          = src.m_db;
            m_cluster     = src.m_cluster;
        }
	
        public string Database
        {
            get
            {
                return m_db;
            }

            set
            {
                m_db = value;
            }
        }

        public string Cluster
        {
            get
            {
                return m_cluster;
            }

            set
            {
                m_cluster = value;
            }
        }

        public override bool
        Equals(object o)
        {
            TdbGridHostPublication other = o as TdbGridHostPublication;
            // The database is compared before the cluster. Both are called on this side, so a null
            // field here throws, while a null field on the other side only compares unequal.
            return other != null &&
                   this.m_db.Equals(other.m_db) &&
                   this.m_cluster.Equals(other.m_cluster);
        }

        public override int 
        GetHashCode()
        {
            // Built from the same fields as Equals, so equal publications hash alike.
            return HashCode.Combine(m_db, m_cluster);
        }
    }
}
