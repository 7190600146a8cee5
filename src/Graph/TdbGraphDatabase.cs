/*
 * Wraps a graph database as the graph set of a TdbGraph. Each constructor first settles the
 * database design, then Initialize opens the database through the owning graph's search. When that
 * open yields a search set, its search id and record count are passed to the base set. The design
 * is kept so TdbGraph can build edge and vertex records against it.
 */
using System;

namespace TelraNo.Trip.Obsaria.Graph
{
    using TelraNo.Trip.Obsaria.Data;
    using TelraNo.Trip.Obsaria.Database;

    [CLSCompliant(true)]
    public class TdbGraphDatabase : TdbGraphSet
    {
        private String m_name;
        private TdbSearchSet m_graphDbSet;
        private TdbDatabaseDesign m_design;

        internal TdbGraphDatabase(TdbGraph g, String name)
        : base(g)
        {
            m_design = null;
            try
            {
                m_design = new TdbDatabaseDesign(g.Session);
                m_design.Get(name);
            }
            catch (TdbException)
            {
                // A failed load is not an error here: the name still gets opened, and only a
                // design that loads and is not a graph is rejected. DatabaseDesign then stays null
                // for the records TdbGraph creates.
                m_design = null;
            }
            if (m_design != null && !m_design.IsGraph)
            {
                throw new TdbException(TdbError.INVALID_ARGUMENT, name + " is not a graph database");
            }
            Initialize(name);
        }

        internal TdbGraphDatabase(TdbGraph g, TdbDatabaseDesign graphdb)
        : base(g)
        {
            if (graphdb == null)
            {
                throw new TdbException(TdbError.INVALID_ARGUMENT, "Null graph database design object");
            }
            else if (!graphdb.IsGraph)
            {
                throw new TdbException(TdbError.INVALID_ARGUMENT, graphdb.Name + " is not a graph database");
            }
            m_design = graphdb;
            Initialize(graphdb.Name);
        }

        private void Initialize(String name)
        {
            m_name = name;
            // Execute gives null unless the open updated the history; the graph set then has no
            // set id and no edges.
            m_graphDbSet = Graph.Execute("{_OPN} " + m_name);
            if (m_graphDbSet != null)
            {
                SetSearchData(m_graphDbSet.SearchId, m_graphDbSet.RecordCount);
            }
        }

        public String Name
        {
            get
            {
                return m_name;
            }
        }

        internal TdbDatabaseDesign DatabaseDesign
        {
            get
            {
                return m_design;
            }
        }
    }
}
