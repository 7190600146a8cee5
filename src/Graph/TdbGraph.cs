namespace TelraNo.Trip.Obsaria.Graph
{
    using System;
    using System.Xml;
    using System.Collections.Generic;
    using TelraNo.Trip.Obsaria.Ccl;
    using TelraNo.Trip.Obsaria.Data;
    using TelraNo.Trip.Obsaria.Database;
    using TelraNo.Trip.Obsaria.Utils;
    using TelraNo.Trip.Obsaria.Session;

    /// <summary>
    /// Class representing a session graph.
    /// 
    /// A graph opens a graph database (or cluster) in a search and provides the graph set for it,
    /// on which weighted path queries can be made. It also keeps the notification options that are
    /// sent with graph requests, and creates edge and vertex records in the graph database.
    /// </summary>
    [CLSCompliant(true)]
    public class TdbGraph : TdbMessageProvider
    {
        private TdbSearch m_search;
        private TdbGraphDatabase m_db;
        /// <summary>
        /// Only types that have been set are keys; a missing key is different from a key set to
        /// false.
        /// </summary>
        private Dictionary<TdbGraphNotificationType, bool> m_notificationTypes;
        
        /// <summary>
        /// Creates a graph using the specified graph database or cluster.
        /// </summary>
        /// <param name="session">Specifies which session to use when querying the database</param>
        /// <param name="databaseOrCluster">Specifies the database/cluster to query</param>
        public TdbGraph(TdbSession session, String databaseOrCluster)
        : base(session, TdbInterfaceType.ANY)
        {
            m_search = new TdbSearch(session);
            // Set before the graph database is opened, because opening runs a search through
            // m_search.
            m_search.AutomaticRetrievalTemplate = true;
            m_notificationTypes = new Dictionary<TdbGraphNotificationType, bool>();
            // Must come last: opening the database runs through this graph's search and needs it
            // already set up.
            m_db = new TdbGraphDatabase(this, databaseOrCluster);
        }

        /// <summary>
        /// Creates a graph using a database design object. The database design must be for a graph (TdbDatabaseDesign.IsGraph).
        /// </summary>
        /// <param name="session">Specifies which session to use when querying the database</param>
        /// <param name="graphdb">Specifies the database design object</param>
        public TdbGraph(TdbSession session, TdbDatabaseDesign graphdb)
        : base(session, TdbInterfaceType.ANY)
        {
            m_search = new TdbSearch(session);
            m_search.AutomaticRetrievalTemplate = true;
            m_notificationTypes = new Dictionary<TdbGraphNotificationType, bool>();
            m_db = new TdbGraphDatabase(this, graphdb);
        }

        /// <summary>
        /// Closes the graph if the session is still connected.
        /// </summary>
        ~TdbGraph()
        {
            try
            {
                // The session is checked first, so a disconnected session is never asked to close
                // the search.
                if (Session.IsConnected)
                {
                    Close();
                }
            }
            catch (Exception)
            {
                // Finalizer should not raise an exception
            }
        }

        /// <summary>
        /// Closes the graph and releases all resources on the client and on the server that were used in its operation.
        /// </summary>
        public void Close()
        {
            m_search.Close();
        }


        /// <summary>
        /// Sends a graph request and feeds each node of the GRAPH_RES reply to the sink.
        /// </summary>
        internal void Transact(XmlDocument request, DOMSink sink, object arg)
        {
            // GRAPH_DETAILS is added only after PATH_SNAPSHOT has been set, even if it was set to
            // false; a type never set sends nothing.
            if (m_notificationTypes.ContainsKey(TdbGraphNotificationType.PATH_SNAPSHOT))
            {
                bool set = m_notificationTypes[TdbGraphNotificationType.PATH_SNAPSHOT];
                XmlElement snapElem = request.CreateElement("GRAPH_DETAILS");
                snapElem.SetAttribute("SNAPSHOT", (set) ? "T" : "F");
                // The details element goes in as the first child of the request root, before
                // anything already there.
                if (request.DocumentElement.FirstChild != null)
                {
                    request.DocumentElement.InsertBefore(snapElem, request.DocumentElement.FirstChild);
                }
                else
                {
                    request.DocumentElement.AppendChild(snapElem);
                }
            }
            xmlTransaction(request, "GRAPH_RES", this, sink, arg);
        }

        internal TdbSearchSet ToSearchSet(int searchId)
        {
            return m_search.AddSearchSet(searchId);
        }

        /// <summary>
        /// Gives back the new search set only when the command updated the history; any other
        /// command gives null.
        /// </summary>
        internal TdbSearchSet Execute(string ccl)
        {
            m_search.Execute(ccl);
            if (m_search.CommandType == TdbCclCommandType.HistoryUpdate)
            {
                return m_search.LastSearchSet;
            }
            return null;
        }

        /// <summary>
        /// Gets the graph set of the graph.
        /// </summary>
        public TdbGraphSet GraphSet
        {
            get
            {
                return m_db;
            }
        }

        /// <summary>
        /// Gets the graph database name of the graph.
        /// </summary>
        public String GraphDatabaseName
        {
            get
            {
                return m_db.Name;
            }
        }


        /// <summary>
        /// Sets a notification type for the graph.
        /// </summary>
        /// <param name="type">Specifies the notification type to set</param>
        /// <param name="enable">Indicates whether the specified notification type is enabled/disabled</param>
        /// <seealso cref="GetNotificationType"/>
        public void SetNotificationType(TdbGraphNotificationType type, bool enable)
        {
            if (m_notificationTypes.ContainsKey (type))
            {
                m_notificationTypes[type] = enable;
            }
            else
            {
                m_notificationTypes.Add(type, enable);
            }
        }


        /// <summary>
        /// Gets the current value of a notification type.
        /// </summary>
        /// <param name="type">Specifies the notification type to get</param>
        /// <returns>a boolean indicating whether the specified notification type is enabled; false if it was never set</returns>
        /// <seealso cref="SetNotificationType"/>
        public bool GetNotificationType(TdbGraphNotificationType type)
        {
            if (!m_notificationTypes.ContainsKey(type))
            {
                return false;
            }
            return m_notificationTypes[type];
        }

                
       /// <summary>
        /// Creates a graph edge.
        /// </summary>
        /// <param name="name">The name of the edge</param>
        /// <param name="source">The source record</param>
        /// <param name="target">The target record</param>
        /// <param name="commit">Indicates if the edge should be commited to the DB immediately or not</param>
        /// <returns>A graph edge as a <see cref="TdbGraphRecord"/></returns> 
        public TdbGraphRecord CreateEdge(String name, TdbRecord source, TdbRecord target, bool commit)
        {
            // Uses the design found when the graph opened; it is null when that lookup failed in
            // TdbGraphDatabase.
            TdbGraphRecord edge = new TdbGraphRecord(Session, m_db.DatabaseDesign);
            edge.GraphRecordType = TdbGraphRecordType.Edge;
            edge.Name = name;
            edge.SourceRecord = source;
            edge.TargetRecord = target;
            if (commit)
            {
                // When commit is false, the caller has to commit the returned record.
                edge.Commit();
            }
            return edge;
        }

        /// <summary>
        /// Creates a graph edge.
        /// </summary>
        /// <param name="name">The name of the edge</param>
        /// <param name="sourceDatabase">The source database</param>
        /// <param name="sourceRecordId">The source record ID</param>
        /// <param name="targetDatabase">The target database</param>
        /// <param name="targetRecordId">The target record</param>
        /// <param name="commit">Indicates if the edge should be commited to the DB immediately or not</param>
        /// <returns>A graph edge as a <see cref="TdbGraphRecord"/></returns> 
        public TdbGraphRecord CreateEdge(String name, String sourceDatabase, int sourceRecordId, String targetDatabase, int targetRecordId, bool commit)
        {
            TdbGraphRecord edge = new TdbGraphRecord(Session, m_db.DatabaseDesign);
            edge.GraphRecordType = TdbGraphRecordType.Edge;
            edge.Name = name;
            edge.SetSourceRecord(sourceDatabase, sourceRecordId);
            edge.SetTargetRecord(targetDatabase, targetRecordId);
            if (commit)
            {
                edge.Commit();
            }
            return edge;
        }

        /// <summary>
        /// Creates a graph edge.
        /// 
        /// Same as: CreateEdge(name, graph.GraphDatabaseName, sourceRecordId, graph.GraphDatabaseName, targetRecordId, commit)
        /// </summary>
        /// <param name="name">The name of the edge</param>
        /// <param name="sourceRecordId">The source record ID</param>
        /// <param name="targetRecordId">The target record</param>
        /// <param name="commit">Indicates if the edge should be commited to the DB immediately or not</param>
        /// <returns>A graph edge as a <see cref="TdbGraphRecord"/></returns> 
        public TdbGraphRecord CreateEdge(String name, int sourceRecordId, int targetRecordId, bool commit)
        {
            TdbGraphRecord edge = new TdbGraphRecord(Session, m_db.DatabaseDesign);
            edge.GraphRecordType = TdbGraphRecordType.Edge;
            edge.Name = name;
            edge.SetSourceRecord(m_db.Name, sourceRecordId);
            edge.SetTargetRecord(m_db.Name, targetRecordId);
            if (commit)
            {
                edge.Commit();
            }
            return edge;
        }

        /// <summary>
        /// Creates a graph vertex.
        /// </summary>
        /// <param name="label">The label of the vertex</param>
        /// <param name="reference">The reference record</param>
        /// <param name="commit">Indicates if the vertex should be commited to the DB immediately or not</param>
        /// <returns>A graph vertex as a <see cref="TdbGraphRecord"/></returns> 
        public TdbGraphRecord CreateVertex(String label, TdbRecord reference, bool commit)
        {
            TdbGraphRecord vertex = new TdbGraphRecord(Session, m_db.DatabaseDesign);
            vertex.GraphRecordType = TdbGraphRecordType.Vertex;
            vertex.Name = label;
            // A null reference leaves the vertex with no reference record.
            if (reference != null)
            {
                vertex.Reference = reference;
            }
            if (commit)
            {
                vertex.Commit();
            }
            return vertex;
        }
        
        /// <summary>
        /// Creates a graph vertex.
        /// </summary>
        /// <param name="label">The label of the vertex</param>
        /// <param name="databaseName">The reference database name</param>
        /// <param name="recordId">The reference record ID</param>
        /// <param name="recordName">The reference record name</param>
        /// <param name="commit">Indicates if the vertex should be commited to the DB immediately or not</param>
        /// <returns>A graph vertex as a <see cref="TdbGraphRecord"/></returns> 
        public TdbGraphRecord CreateVertex(String label, String databaseName, int recordId, String recordName, bool commit)
        {
            TdbGraphRecord vertex = new TdbGraphRecord(Session, m_db.DatabaseDesign);
            vertex.GraphRecordType = TdbGraphRecordType.Vertex;
            vertex.Name = label;
            // The reference is set only for a non-null database and a record ID above 0; otherwise
            // the vertex has no reference.
            if (databaseName != null && recordId > 0)
            {
                vertex.SetReference(databaseName, recordId, recordName);
            }
            if (commit)
            {
                vertex.Commit();
            }
            return vertex;
        }
    }
}
