using System;
using System.Xml;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using TelraNo.Trip.Obsaria.Control;
using TelraNo.Trip.Obsaria.Database;
using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Session
{
    /// <summary>
    /// The TdbControlCache contains cached information from TRIP's control object structure,
    /// including databases, clusters, thesauruses, output formats and trip:ids procedures.
    /// It also contains the TdbDatabaseDesign and TdbDatabaseAccess objects which are
    /// necessary for more control over how queries towards specific database are performed.
    /// The cache class is intended to be used as an important part of custom applications
    /// interfacing with TRIP.
    /// </summary>
    [CLSCompliant(true)]
    public class
        TdbControlCacheManager : TdbSessionObject, DOMSink
    {
        /// <summary>
        /// This list is a List of all TdbControlObjects on the server, gotten by the
        /// GetDatabaseList method.
        /// </summary>
        private TdbDatabaseList m_cachedDatabaseList;

        /// <summary>
        /// This list is a list of all TRIP:ids procedures on the server, gotten by the 
        /// GetProcedureList method.
        /// </summary>   
        private TdbProcedureList m_cachedProcedureList;

        /// <summary>
        /// This is a dictionary mapping a database name to the database design of that database.
        /// It contains all the gotten database designs thus far and it is first populated then
        /// the GetDatabaseDesign() method is called.
        /// </summary>
        private Dictionary<string, TdbDatabaseDesign> m_cachedDatabaseDesigns;

        /// <summary>
        /// This is a dictionary mapping a database name to the database access files of that database.
        /// It contains all the gotten database access files thus far and it is first populated then
        /// the GetDatabaseAccess() method is called.
        /// </summary>
        private Dictionary<string, TdbDatabaseAccess> m_cachedDatabaseAccesses;

        /// <summary>
        /// This is a dictionary mapping a database name to the output format list available
        /// to that database. It contains all the gotten lists thus far and it is first populated
        /// then the GetOutputFormats() method is called.
        /// </summary>
        private Dictionary<string, TdbOutputFormatList> m_cachedOutputFormatLists;

        /// <summary>
        /// Keyed by upper-cased cluster name. The entries depend on ResolveClusters, which clears
        /// this dictionary when its value changes.
        /// </summary>
        private Dictionary<string, TdbDatabaseClusterDesign> m_cachedClusterDesign = null;

        /// <summary>
        /// Built on the first Get*Names call. Null means not built yet; Clear sets them back to
        /// null so the next call rebuilds them.
        /// </summary>
        private ReadOnlyCollection<string> m_dbnames;
        private ReadOnlyCollection<string> m_thesnames;
        private ReadOnlyCollection<string> m_clunames;

        /// <summary>
        /// By default a per-object Load skips thesaurus designs and loads clusters resolved.
        /// </summary>
        private bool m_cacheThesDesigns = false;
        private bool m_resolveClusters = true;

        #region public interface

        /// <summary>
        /// This constructor initializes the control cache object. Empty vectors for each
        /// of the caches are created and the object is ready to use.
        /// </summary>
        internal TdbControlCacheManager(TdbSession session)
            : base(session, TdbInterfaceType.ANY)
        {
            // All per-name caches are keyed by the upper-cased name, so callers may pass any
            // letter case.
            m_cachedDatabaseDesigns = new Dictionary<string, TdbDatabaseDesign>();
            m_cachedDatabaseAccesses = new Dictionary<string, TdbDatabaseAccess>();
            m_cachedOutputFormatLists = new Dictionary<string, TdbOutputFormatList>();

            m_cachedClusterDesign = new Dictionary<string, TdbDatabaseClusterDesign>();
        }

        /// <summary>
        /// Clear the entire cache structure, lose all previous cached contents and revert to
        /// empty elements.
        /// </summary>
        public void Clear()
        {
            // Lazy lists go back to null so they are refetched on next use. The dictionaries are
            // emptied rather than replaced.
            m_dbnames = null;
            m_thesnames = null;
            m_clunames = null;
            m_cachedDatabaseList = null;
            m_cachedProcedureList = null;
            m_cachedDatabaseDesigns.Clear();
            m_cachedDatabaseAccesses.Clear();
            m_cachedOutputFormatLists.Clear();
            m_cachedClusterDesign.Clear();
        }

        // Bulk load Database designs

        /// <summary>
        /// Load the database/thesarus designs
        /// </summary>
        /// <param name="bulkload">load database and thesaurus designs in a single request if true, individually if false</param>
        public void Load(bool bulkload)
        {
            // remember to call Clear() to remove the stale entries

            Clear();

            // A fresh list is fetched right after Clear. The per-object path and the cluster loop
            // below both iterate it.
            m_cachedDatabaseList = new TdbDatabaseList(this.Session);

            string dbname;
            TdbDatabaseDesign tdbRes;
            TdbDatabaseClusterDesign clurs;

            // The bulk path is used only when it is asked for and the server supports it. Its
            // designs arrive through sinkNode, and it does not prefetch access objects, unlike the
            // per-object path.
            if (bulkload
              && this.Session.SupportsFeature(TdbTripFeature.BulkDatabaseDesignFetch))
            {
                XmlDocument doc = DOMUtils.createRequest(this.Session, "BASE_REQ");
                XmlElement req = doc.DocumentElement;

                // One BASE_REQ asks for every design, with full detail, files and status.
                req.SetAttribute("OP", "BULK_GET");
                DOMUtils.setBooleanAttr(req, "ALL", true);
                DOMUtils.setBooleanAttr(req, "FULL", true);
                DOMUtils.setBooleanAttr(req, "FILES", true);
                DOMUtils.setBooleanAttr(req, "STATUS", true);

                // This object is passed as the DOMSink, so each DESIGN node in the BASE_RES
                // reaches sinkNode.
                this.Session.xmlTransaction(doc, "BASE_RES", this.Session, this);
            }
            else
            {
                foreach (TdbControlObject tco in m_cachedDatabaseList)
                {
                    // Thesauruses are included only when CacheThesaurusDesigns was set before
                    // Load.
                    if (tco.IsDatabase || (tco.IsThesaurus && m_cacheThesDesigns))
                    {
                        tdbRes = new TdbDatabaseDesign(this.Session, tco);
                        tdbRes.Get();

                        dbname = tdbRes.Name.ToUpper();
                        // Add throws if two control objects share an upper-cased name. Clear above
                        // guarantees the dictionary starts empty.
                        m_cachedDatabaseDesigns.Add(dbname, tdbRes);
                        // Access objects are cached together with designs only in this per-object
                        // path.
                        GetDatabaseAccess(dbname);
                    }
                }
            }

            // Clusters are always loaded one by one, after the designs, whichever path was taken
            // above.
            foreach (TdbControlObject tco in m_cachedDatabaseList)
            {
                if (tco.IsCluster)
                {
                    clurs = new TdbDatabaseClusterDesign(this.Session, tco);
                    // Resolution follows ResolveClusters as it is at load time.
                    clurs.Get(this.m_resolveClusters);

                    dbname = tco.Name.ToUpper();
                    m_cachedClusterDesign.Add(dbname, clurs);
                }
            }
        }

        /// <summary>
        /// Load the database/thesarus designs with default parameters (bulkload == true)
        /// </summary>
        public void Load()
        {
            Load(true);
        }

        /// <summary>
        /// Changing the value drops cached cluster designs, because they were fetched with the
        /// other setting. Assigning the same value keeps them.
        /// </summary>
        public bool ResolveClusters
        {
            get { return m_resolveClusters; }
            set {
                if (m_resolveClusters != value)
                    m_cachedClusterDesign.Clear();

                m_resolveClusters = value;
            }
        }

        /// <summary>
        /// Caching thesaurus designs on load is not really needed for normal operation, so we do not do it.
        /// However if you have a need for it, then set this property to true before loading.
        /// </summary>
        public bool CacheThesaurusDesigns
        {
            get { return m_cacheThesDesigns; }
            set { m_cacheThesDesigns = value; }
        }

        #region get* methods

        /// <summary>
        /// This method returns the contents of the cached database list.
        /// The contents are gotten the first time this method is called
        /// and are cached after the first time.
        /// The elements of this list are TdbControlObjects. The IsDatabase,
        /// IsThesaurus and IsCluster properties of TdbControlObjects tell
        /// which kind of object is in question.
        /// </summary>
        /// <returns>a TdbDatabaseList object with subtypes of TdbControlObject</returns>
        public TdbDatabaseList GetDatabaseList()
        {
            // Created once and then reused. Only Load replaces it unconditionally.
            if (m_cachedDatabaseList == null)
            {
                m_cachedDatabaseList = new TdbDatabaseList(this.Session);
            }

            return m_cachedDatabaseList;
        }

        /// <summary>
        /// Return the database names from the database list and cache the
        /// result.
        /// </summary>
        public IList<string> GetDatabaseNames()
        {
            // Holds only IsDatabase entries. It stays cached until Clear or Load, even if
            // GetDatabaseList's contents change.
            if (m_dbnames != null) return m_dbnames;

            List<string> names = new List<string>();

            foreach (TdbControlObject tco in GetDatabaseList())
            {
                if (tco.IsDatabase)
                {
                    names.Add(tco.Name);
                }
            }

            // Wrapped read-only so callers cannot change the cached names.
            m_dbnames = new ReadOnlyCollection<string>(names);
            return m_dbnames;
        }

        /// <summary>
        /// Return the thesaurus names from the database list and cache the
        /// result.
        /// </summary>
        public IList<string> GetThesaurusNames()
        {
            if (m_thesnames != null) return m_thesnames;

            List<string> names = new List<string>();

            foreach (TdbControlObject tco in GetDatabaseList())
            {
                if (tco.IsThesaurus)
                {
                    names.Add(tco.Name);
                }
            }

            // Same caching rule as GetDatabaseNames, limited to thesauruses.
            m_thesnames = new ReadOnlyCollection<string>(names);
            return m_thesnames;
        }

        /// <summary>
        /// Return the cluster names from the database list and cache the
        /// result.
        /// </summary>
        public IList<string> GetClusterNames()
        {
            if (m_clunames != null) return m_clunames;

            List<string> names = new List<string>();

            foreach (TdbControlObject tco in GetDatabaseList())
            {
                if (tco.IsCluster)
                {
                    names.Add(tco.Name);
                }
            }

            // Same caching rule as GetDatabaseNames, limited to clusters.
            m_clunames = new ReadOnlyCollection<string>(names);
            return m_clunames;
        }

        /// <summary>
        /// Get a database's control object given its name
        /// </summary>
        /// <param name="database">the name of the database</param>
        /// <returns>a database control object or null if not found</returns>
        public TdbControlObject GetDatabaseControlObject(String database)
        {
            TdbDatabaseList dblist = GetDatabaseList();
            // Base is tried first, so when a base and a thesaurus share a name, the base is
            // returned.
            TdbControlObject tco = dblist.Get(database, TdbControlObjectType.Base);

            if (tco == null)
            {
                tco = dblist.Get(database, TdbControlObjectType.Thesaurus);
            }

            return tco;
        }

        /// <summary>
        /// This method gets the cached output formats for a particular database
        /// by gotten them the first time and then keeping them cached.
        /// </summary>
        /// <param name="database">the name of the database to get the output formats
        /// of.</param>
        /// <returns>a TdbOutputFormatList object containing output formats for the
        /// selected database.</returns>
        public TdbOutputFormatList GetOutputFormats(String database)
        {
            TdbOutputFormatList tofl = null;
            // A null name is cached under "", but the original null is still passed to the lookups
            // below.
            string thedbname = database != null ? database.ToUpper() : "";

            if (thedbname != null
              && m_cachedOutputFormatLists.ContainsKey(thedbname))
            {
                return m_cachedOutputFormatLists[thedbname];
            }

            TdbControlObject tco = GetDatabaseControlObject(database);

            if (tco != null)
            {
                tofl = new TdbOutputFormatList(this.Session, tco);
            }
            else
            {
                // With no control object, the list is built from the name alone.
                tofl = new TdbOutputFormatList(this.Session, database);
            }

            // remember to set it.

            m_cachedOutputFormatLists.Add(thedbname, tofl);
            return tofl;
        }

        /// <summary>
        /// Get a database access object
        /// </summary>
        /// <param name="database">the name of the database</param>
        /// <returns>a database access object or null if not found</returns>
        public TdbDatabaseAccess GetDatabaseAccess(String database)
        {
            TdbDatabaseAccess tda = null;
            string thedbname = database != null ? database.ToUpper() : "";

            // Only names that had a control object are ever cached, so an unknown name is looked
            // up again on every call and returns null.
            if (m_cachedDatabaseAccesses.ContainsKey(thedbname))
            {
                tda = m_cachedDatabaseAccesses[thedbname];
            }

            if (tda == null)
            {
                TdbControlObject tco = GetDatabaseControlObject(database);

                if (tco != null)
                {
                    tda = new TdbDatabaseAccess(this.Session, tco);
                    // Fetched for the current session user but cached by database name only.
                    tda.Get(this.Session.Username);

                    m_cachedDatabaseAccesses.Add(thedbname, tda);
                }
            }

            return tda;
        }

        /// <summary>
        /// Get the design of a database or thesaurus and cache it.
        /// </summary>
        /// <param name="name">the name of the database or thesaurus</param>
        /// <returns>a TdbDatabaseDesign, never null</returns>
        public TdbDatabaseDesign GetDatabaseDesign(String name)
        {
            TdbDatabaseDesign tdbDesign = null;
            string dbucname = (name != null) ? name.ToUpper() : "";

            if (dbucname != null && m_cachedDatabaseDesigns.ContainsKey(dbucname))
            {
                return m_cachedDatabaseDesigns[dbucname];
            }

            // it's not cached. 
            TdbControlObject tco = GetDatabaseControlObject(name);

            if (tco != null)
            {
                // Thrown before anything is cached, so a later call with the same name checks
                // again.
                if (!tco.IsDatabase && !tco.IsThesaurus)
                    throw new TdbException(TdbError.INVALID_ARGUMENT, (dbucname + " is neither a database nor a thesaurus"));

                tdbDesign = new TdbDatabaseDesign(this.Session, tco);
                tdbDesign.Get();
            }
            else
            {
                // With no control object, the design is fetched by name. If Get throws, the Add
                // below is skipped and nothing is cached.
                tdbDesign = new TdbDatabaseDesign(this.Session);
                tdbDesign.Get(name);
            }

            // Added only after Get returns, so a failed fetch leaves no entry.
            m_cachedDatabaseDesigns.Add(dbucname, tdbDesign);
            return tdbDesign;
        }
        /// <summary>
        /// Cluster designs are always cached
        /// </summary>
        /// <param name="name">the name of the cluster</param>
        /// <returns>a TdbDatabaseClusterDesign object, never null</returns>
        public TdbDatabaseClusterDesign GetClusterDesign(String name)
        {
            TdbDatabaseClusterDesign tdcd = null;
            string dbucname = (name != null) ? name.ToUpper() : "";

            if (dbucname != null && m_cachedClusterDesign.ContainsKey(dbucname))
            {
                return m_cachedClusterDesign[dbucname];
            }

            // it's not cached.

            TdbControlObject tco = GetDatabaseControlObject(name);

            if (tco != null)
            {
                // Thrown before anything is cached.
                if (!tco.IsCluster)
                    throw new TdbException(TdbError.INVALID_ARGUMENT, (dbucname + " is not a cluster"));

                tdcd = new TdbDatabaseClusterDesign(this.Session, tco);
                tdcd.Get(m_resolveClusters);
            }
            else
            {
                tdcd = new TdbDatabaseClusterDesign(this.Session);
                // Fetched by name using the current ResolveClusters setting.
                tdcd.Get(name, m_resolveClusters);
            }

            m_cachedClusterDesign.Add(dbucname, tdcd);
            return tdcd;
        }

        /// <summary>
        /// This method is called to get and cache the TdbProcedureList
        /// if it hasn't been gotten yet, otherwise it will return a cached
        /// instance.
        /// </summary>
        /// <param name="reload">Forces reload from server if true</param>
        public TdbProcedureList GetProcedureList(bool reload)
        {
            // reload replaces the list even when one is already cached.
            if ((m_cachedProcedureList == null) | reload)
            {
                m_cachedProcedureList = new TdbProcedureList(this.Session, this.Session.Username);
            }

            return m_cachedProcedureList;
        }

        /// <summary>
        /// Returns a procedure list, gotten by the getProcedureList(false) method.
        /// It available user procedures from the trip:ids server. 
        /// </summary>    
        /// <returns>a TdbProcedureList object containing available procedures
        /// on the server</returns>
        public TdbProcedureList GetProcedureList()
        {
            return GetProcedureList(false);
        }
        #endregion get* methods

        #endregion public interface

        #region DOMSink members
        /// <summary>
        /// This method is used to sink a node that is sent to the control object cache
        /// by the server. It handles the database designs returned by a bulk fetch
        /// and adds them to the cached database designs.
        /// </summary>
        public void sinkNode(XmlNode node, object arg)
        {
            // Only DESIGN nodes are handled; all other nodes in the response are ignored.
            string name = node.Name;

            if (name.Equals("DESIGN"))
            {
                string dbname = ((XmlElement)node).GetAttribute("NAME");


                if (dbname == null) return;

                TdbDatabaseDesign dbdes;

                TdbControlObject tco = null;
                // If the lookup throws TdbException, the design is built from the session alone
                // and tco stays null.
                try
                {
                    tco = GetDatabaseControlObject(dbname);

                    // A design missing from the database list gets a control object of its own,
                    // named below.
                    dbdes = new TdbDatabaseDesign(this.Session, tco ?? new TdbControlObject());
                }
                catch (TdbException)
                {
                    dbdes = new TdbDatabaseDesign(this.Session);
                }

                // Element children are fed one at a time; text and whitespace nodes are skipped.
                for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
                {
                    if (child.NodeType == XmlNodeType.Element)
                        dbdes.sinkNode(child, null);
                }

                // Only designs without a list entry get their name set, and the whole node is then
                // passed again with argument 99.
                if (tco == null)
                {
                    dbdes.ControlObject.Name = dbname;
                    dbdes.sinkNode(node, 99);
                }

                // Keyed upper-case like the other caches. A name repeated in one response makes
                // Add throw.
                m_cachedDatabaseDesigns.Add(dbname.ToUpper(), dbdes);
            }
        }
        #endregion DOMSink members
    }
}
