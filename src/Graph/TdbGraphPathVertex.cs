using System;

namespace TelraNo.Trip.Obsaria.Graph
{
    using TelraNo.Trip.Obsaria.Data;
    using TelraNo.Trip.Obsaria.Database;
    using TelraNo.Trip.Obsaria.Session;

    [CLSCompliant(true)]
    public class TdbGraphPathVertex : TdbSessionObject 
    {
        private string m_database;
        private int m_rid;
        private TdbGraphPathEdge m_out;
        private TdbDatabaseDesign m_design;

        internal TdbGraphPathVertex(TdbSession s, string db, int rid)
        : base(s, TdbInterfaceType.ANY)
        {
            m_database = db;
            m_rid = rid;
            m_design = null;
        }

        internal TdbDatabaseDesign Design
        {
            get
            {
                // The design is loaded the first time it is needed and reused after that; a failed
                // Get is tried again on the next access.
                if (m_design == null)
                {
                    TdbDatabaseDesign design = new TdbDatabaseDesign(Session);
                    design.Get(m_database);
                    m_design = design;
                }
                return m_design;
            }
        }

        /// <summary>
        /// Gets the vertex record.
        /// </summary>
        /// <param name="createFields">Specifies whether we should create fields of the record</param>
        /// <param name="retrieve">Indicates if the record should be retrieved or not</param>
        /// <returns>The graph vertex as a <see cref="TdbRecord"/></returns>
        public TdbRecord GetRecord(bool createFields, bool retrieve)
        {
            TdbRecord record = null;
            if (Design.IsGraph)
            {
                // Reads m_design directly, which is safe because the Design getter above has just
                // filled it.
                record = new TdbGraphRecord(Session, m_design);
            }
            else
            {
                // For a graph database, createFields is not used.
                record = new TdbRecord(Session, m_design, createFields);
            }
            // Get is called only after the record ID has been set, so it fetches that record.
            record.RecordId = m_rid;
            if (retrieve)
            {
                record.Get();
            } 
            return record;
        }

        /// <summary>
        /// Gets the database name.
        /// </summary>
        public string DatabaseName
        {
            get
            {
                return m_database;
            }
        }

        /// <summary>
        /// Gets the record id.
        /// </summary>
        public int RecordId
        {
            get
            {
                return m_rid;
            }
        }

        /// <summary>
        /// Gets the output <see cref="TdbGraphPathEdge"/> of the vertex.
        /// </summary>
        public TdbGraphPathEdge OutputEdge
        {
            // Null on the last vertex of a path.
            get
            {
                return m_out;
            }
        }

        internal void SetOutputEdge(TdbGraphPathEdge e)
        {
            m_out = e;
        }
    }
}
