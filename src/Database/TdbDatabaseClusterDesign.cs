namespace TelraNo.Trip.Obsaria.Database
{
    using System;
    using System.Xml;
    using System.Text;
    using System.Collections.Generic;

    using TelraNo.Trip.Obsaria.Session;
    using TelraNo.Trip.Obsaria.Control;
    using TelraNo.Trip.Obsaria.Utils;

    /// <summary>
    /// The TdbDatabaseClusterDesign class represents a cluster of databases.
    /// </summary>
    [CLSCompliant(true)]
    public class TdbDatabaseClusterDesign : TdbSerializableObject, DOMSink
    {
        private string m_name = "";
        private TdbControlObjectList m_members;
        private string m_comment;
        private bool m_owner;
        private bool m_dirty;
        private bool m_updatable;

        // Resolved Database Designs
        private List<TdbDatabaseDesign> m_resolvedDesigns;
        private string m_resolvedDesignName = "";

        // Common Database Design
        private TdbDatabaseDesign m_commonDesign;
        private string m_commonDesignName = "";

        /// <summary>Initializes a new instance of the TdbDatabaseClusterDesign
        /// class.</summary>
        /// <param name="session">The current TRIP session.</param>
        public TdbDatabaseClusterDesign(TdbSession session)
            : this(session, new TdbControlObject())
        {
            // A cluster created from scratch starts dirty so that the first Put sends it; the
            // constructor it chains to sets dirty to false.
            m_dirty = true;
            m_updatable = true;
        }

        /// <summary>Initializes a new instance of the TdbDatabaseClusterDesign
        /// class.</summary>
        /// <param name="session">The current TRIP session.</param>
        /// <param name="ob">Control object for the cluster.</param>
        public TdbDatabaseClusterDesign(TdbSession session, TdbControlObject ob)
            : base(session, TdbInterfaceType.PHYSICAL, ob)
        {
            m_members = new TdbControlObjectList(session, TdbInterfaceType.PHYSICAL);
            m_owner = false;
            m_dirty = false;
            m_updatable = true;
            m_name = ControlObject.Name;
        }

        /// <summary>Gets or sets a list of control objects that are the
        /// members of this cluster.</summary>
        public TdbControlObjectList Members
        {
            // Both the getter and the setter copy the list, so callers cannot change the members
            // without marking the cluster dirty.
            get { return new TdbControlObjectList(m_members); }

            set
            {
                m_members = new TdbControlObjectList(value);
                m_dirty = true;
            }
        }

        /// <summary>Determines whether the current user is the owner of this
        /// cluster.</summary>
        public bool IsOwner
        {
            get { return m_owner; }
        }

        /// <summary>Gets or sets the description for the cluster.</summary>
        public string Description
        {
            get { return m_comment; }

            set
            {
                m_comment = value;
                m_dirty = true;
            }
        }

        /// <summary>Adds a database to the collection of databases in this
        /// cluster, without modifying the autonomous database.</summary>
        /// <param name="db">Database to add.</param>
        public void Add(string db)
        {
            TdbControlObject tco = new TdbControlObject();
            tco.Name = db;
            tco.ObjectType = TdbControlObjectType.Base;
            this.Add(tco);
        }

        /// <summary>Adds a database to the collection of databases in this
        /// cluster, without modifying the autonomous database.</summary>
        /// <param name="ob">Database to add.</param>
        public void Add(TdbControlObject ob)
        {
            // Duplicates are ignored, using whatever equality TdbControlObjectList.Contains
            // applies. Dirty is set only when the list actually changes.
            if (!m_members.Contains(ob))
            {
                m_members.Add(ob);
                m_dirty = true;
            }
        }

        /// <summary>Removes a database from the collection of databases in
        /// this cluster, without modifying the autonomous database.</summary>
        /// <param name="db">Database to remove.</param>
        public void Remove(string db)
        {
            TdbControlObject tco = new TdbControlObject();
            tco.Name = db;
            tco.ObjectType = TdbControlObjectType.Base;
            this.Remove(tco);
        }

        /// <summary>Removes a database from the collection of databases in
        /// this cluster, without modifying the autonomous database.</summary>
        /// <param name="ob">Database to remove.</param>
        public void Remove(TdbControlObject ob)
        {
            // Builds a filtered copy instead of removing items during the foreach. Matching is by
            // name, ignoring case under invariant culture, so every same-named entry is removed.
            TdbControlObjectList newList = new TdbControlObjectList(this.Session, TdbInterfaceType.PHYSICAL);

            foreach (TdbControlObject tco in m_members)
            {
                if (!tco.Name.Equals(ob.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    newList.Add(tco);
                }
            }

            if (newList.Count < m_members.Count)
            {
                m_members = newList;
                m_dirty = true;
            }
        }

        /// <summary>Downloads a cluster from the currently connected
        /// database.</summary>
        /// <param name="name">Name of cluster to fetch.</param>
        /// <exception cref="TdbException" />
        public void Get(string name)
        {
            this.Get(name, false);
        }

        /// <summary>Downloads a cluster from the currently connected
        /// database.</summary>
        /// <param name="name">Name of cluster to fetch.</param>
        /// <param name="resolve">Resolve the cluster members' names into OIDs.
        /// </param>
        /// <exception cref="TdbException" />
        public void Get(string name, bool resolve)
        {
            if (name == null || name.Length == 0) { throw new TdbException(TdbError.INVALID_ARGUMENT); }

            XmlDocument doc = DOMUtils.createRequest(Session, "CLUSTER_REQ");
            XmlElement el = doc.DocumentElement;
            el.SetAttribute("OP", "GET");
            el.SetAttribute("NAME", name);
            if (resolve) { el.SetAttribute("RESOLVE", "T"); }

            // Cleared before the request because sinkNode appends each OBJECT member the reply
            // contains.
            m_members.Clear();
            xmlTransaction(doc, "CLUSTER_RES", this, this);
            m_name = name;
            m_dirty = false;
            // A resolved fetch holds members as OIDs, so Put refuses to upload it.
            m_updatable = !resolve;

            // Invalidate the resolved designs if names differs.
            if (!m_resolvedDesignName.Equals(m_name))
            {
                m_resolvedDesigns = null;
                m_resolvedDesignName = "";
            }

            // Invalidate the common design if name differs.
            if (!m_commonDesignName.Equals(m_name))
            {
                m_commonDesign = null;
                m_commonDesignName = "";
            }
        }

        /// <summary>Reloads the cluster from the currently connected database.
        /// </summary>
        /// <exception cref="TdbException" />
        public void Get()
        {
            this.Get(m_name, false);
        }

        /// <summary>Reloads the cluster from the currently connected database.
        /// </summary>
        /// <param name="resolve">Resolve the cluster members' names into OIDs.
        /// </param>
        /// <exception cref="TdbException" />
        public void Get(bool resolve)
        {
            this.Get(m_name, resolve);
        }

        /// <summary>Uploads the cluster to the currently selected database.
        /// </summary>
        /// <param name="name">Name of cluster to upload as.</param>
        /// <exception cref="TdbException" />
        public void Put(string name)
        {
            // A clean cluster is not sent at all, so this returns before the name and updatable
            // checks are made.
            if (!m_dirty) { return; }
            if (name == null || name.Length == 0) { throw new TdbException(TdbError.INVALID_ARGUMENT); }
            if (!m_updatable) { throw new TdbException(-8); }

            XmlDocument doc = DOMUtils.createRequest(Session, "CLUSTER_REQ");
            XmlElement el = doc.DocumentElement;
            el.SetAttribute("OP", "PUT");
            el.SetAttribute("NAME", name);

            foreach (TdbControlObject base_ in m_members)
            {
                XmlElement sub = doc.CreateElement("BASE");
                sub.SetAttribute("NAME", base_.Name);
                el.AppendChild(sub);
            }

            // The description goes in as a text node after the BASE elements.
            el.AppendChild(doc.CreateTextNode(m_comment));

            // The member list is emptied before the reply refills it, so it ends up matching what
            // the server returns.
            m_members.Clear();
            xmlTransaction(doc, "CLUSTER_RES", this, this);
            m_name = name;
            m_dirty = false;
        }

        /// <summary>Uploads the cluster to the currently selected database.
        /// </summary>
        /// <exception cref="TdbException" />
        public void Put()
        {
            this.Put(m_name);
        }

        /// <summary>Exports a cluster from the currently connected database,
        /// using the specified encoding.</summary>
        /// <param name="filename">File to save XML in.</param>
        /// <param name="name">Name of cluster to export.</param>
        /// <param name="enc">Encoding to use.</param>
        /// <exception cref="TdbException" />
        public void Export(string filename, string name, Encoding enc)
        {
            if (filename == null || filename.Length == 0
                || name == null || name.Length == 0)
            {
                throw new TdbException(TdbError.INVALID_ARGUMENT); 
            }

            if (enc == null) { enc = Encoding.UTF8; }
            XmlDocument doc = DOMUtils.createRequest(Session, "CLUSTER_REQ");
            XmlElement el = doc.DocumentElement;
            el.SetAttribute("OP", "EXPORT");
            el.SetAttribute("NAME", name);
            // The reply is streamed to the file in the chosen encoding rather than parsed into
            // this object; a null encoding falls back to UTF-8.
            xmlTransaction(doc, "CLUSTER_RES", this, new DOMFileSink(filename, enc), null, true);
        }

        /// <summary>Exports a cluster from the currently connected database,
        /// using the specified encoding.</summary>
        /// <param name="filename">File to save XML in.</param>
        /// <param name="enc">Encoding to use.</param>
        /// <exception cref="TdbException" />
        public void Export(string filename, Encoding enc)
        {
            this.Export(filename, m_name, enc);
        }

        /// <summary>Imports a new cluster from file.</summary>
        /// <param name="filename">XML file that contains an XTract dump.</param>
        /// <param name="name">Name to create cluster as.</param>
        /// <exception cref="TdbException" />
        public void Import(string filename, string name)
        {
            XmlDocument doc = PrepareImport("CLUSTER_REQ", filename, name,
                false);

            xmlTransaction(doc, "CLUSTER_RES", this, ControlObject);
        }

        /// <summary>Imports a new cluster from file, updating any cluster with
        /// the same name on the database.</summary>
        /// <param name="filename">XML file that contains an XTract dump.</param>
        /// <param name="name">Name to create cluster as.</param>
        /// <exception cref="TdbException" />
        public void ImportUpdate(string filename, string name)
        {
            XmlDocument doc = PrepareImport("CLUSTER_REQ", filename, name,
                true);

            xmlTransaction(doc, "CLUSTER_RES", this, ControlObject);
        }

        /// <summary>Imports a new cluster from file, updating any cluster with
        /// the same name on the database.</summary>
        /// <param name="filename">XML file that contains an XTract dump.
        /// </param>
        /// <exception cref="TdbException" />
        public void ImportUpdate(string filename)
        {
            this.ImportUpdate(filename, m_name);
        }

        /// <summary>Deletes a cluster from the currently connected database.
        /// </summary>
        /// <param name="name">Name of cluster to delete.</param>
        /// <exception cref="TdbException" />
        public void Delete(string name)
        {
            if (name == null || name.Length == 0) { throw new TdbException(TdbError.INVALID_ARGUMENT); }
            XmlDocument doc = DOMUtils.createRequest(Session, "CLUSTER_REQ");
            XmlElement el = doc.DocumentElement;
            el.SetAttribute("OP", "DELETE");
            el.SetAttribute("NAME", name);
            xmlTransaction(doc, "CLUSTER_RES", this);
        }

        /// <summary>Deletes a cluster from the currently connected database.
        /// </summary>
        /// <exception cref="TdbException" />
        public void Delete()
        {
            this.Delete(m_name);
        }
        /// <summary>Renames the cluster to a new name.</summary>
        /// <param name="newname">New cluster name.</param>
        /// <exception cref="TdbException">Could not rename.</exception>
        public void Rename(string newname)
        {
            if (newname == null || newname.Length == 0
                || ControlObject.Name.Length == 0) { throw new TdbException(TdbError.INVALID_ARGUMENT); }
            XmlDocument doc = DOMUtils.createRequest(Session, "CLUSTER_REQ");
            XmlElement el = doc.DocumentElement;
            el.SetAttribute("OP", "RENAME");
            el.SetAttribute("NAME", m_name);
            el.SetAttribute("NEWNAME", newname);
            xmlTransaction(doc, "CLUSTER_RES", this, ControlObject);
            m_name = newname;
        }

        /// <summary>Copies the cluster to a new name, storing the new object
        /// in the provided object reference.</summary>
        /// <param name="newname">Name to copy to.</param>
        /// <param name="newobj">Control object to store new cluster in.</param>
        /// <exception cref="TdbException">Could not copy.</exception>
        public void Copy(string newname, TdbControlObject newobj)
        {
            if (newname == null || newname.Length == 0
                || ControlObject.Name.Length == 0) { throw new TdbException(TdbError.INVALID_ARGUMENT); }
            XmlDocument doc = DOMUtils.createRequest(Session, "CLUSTER_REQ");
            XmlElement el = doc.DocumentElement;
            el.SetAttribute("OP", "COPY");
            el.SetAttribute("NAME", m_name);
            el.SetAttribute("NEWNAME", newname);
            xmlTransaction(doc, "CLUSTER_RES", this, newobj);
        }

        /// <summary>Performs a deep copy of the cluster, storing the new object
        /// in the provided object reference.</summary>
        /// <param name="newname">Name to store new cluster under.</param>
        /// <param name="newobj">Control object to store new cluster in.</param>
        /// <exception cref="TdbException">Could not copy.</exception>
        public void DeepCopy(string newname, TdbControlObject newobj)
        {
            if (newname == null || newname.Length == 0
                || ControlObject.Name.Length == 0) { throw new TdbException(TdbError.INVALID_ARGUMENT); }
            XmlDocument doc = DOMUtils.createRequest(Session, "CLUSTER_REQ");
            XmlElement el = doc.DocumentElement;
            el.SetAttribute("OP", "CLONE");
            el.SetAttribute("NAME", m_name);
            el.SetAttribute("NEWNAME", newname);
            xmlTransaction(doc, "CLUSTER_RES", this, newobj);
        }

        /// <summary>Changes the manager of all databases in a cluster.</summary>
        /// <exception cref="TdbException">Could not change database manager.</exception>
        public void ChangeMgr(string newmgr, string oldmgr, string name)
        {
            if (newmgr == null || newmgr.Length == 0) { throw new TdbException(TdbError.INVALID_ARGUMENT); }

            // Select Base name ...
            string destName;
            // Name precedence: the argument, then the cluster name, then the control object's
            // name, and finally "*".
            if (name != null && name.Length > 0) { destName = name; }
            else if (m_name.Length > 0) { destName = m_name; }
            else if (ControlObject.Name.Length > 0) { destName = ControlObject.Name; }
            else { destName = "*"; }

            // Change the manager(s) ...
            XmlDocument doc = DOMUtils.createRequest(Session, "BASE_REQ");
            XmlElement el = doc.DocumentElement;
            el.SetAttribute("OP", "NEWMGR");
            el.SetAttribute("NAME", destName);
            if (oldmgr != null && oldmgr.Length > 0) { el.SetAttribute("FROM", oldmgr); }
            el.SetAttribute("TO", newmgr);
            // This is a BASE_REQ, not a cluster request, so the change applies to the named
            // databases.
            xmlTransaction(doc, "BASE_RES", this);
        }

        public void ChangeMgr(string newmgr, string oldmgr)
        {
            ChangeMgr(newmgr, oldmgr, null);
        }

        public void ChangeMgr(string newmgr)
        {
            ChangeMgr(newmgr, null, null);
        }

        /// <summary>
        /// Get the database designs corresponding to each member of the cluster.
        /// </summary>
        /// <returns>A list of the database design for each member.</returns>
        /// <exception cref="TdbException">Could not get database designs.</exception>
        public IList<TdbDatabaseDesign> GetMemberDesigns(string name)
        {
            if (name == null || name.Length == 0)
            {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }

            // Cached results are reused when the name matches, ignoring case under the current
            // culture, and the same list instance is returned each time.
            if (m_resolvedDesigns != null
                && m_resolvedDesignName.Equals(name, StringComparison.CurrentCultureIgnoreCase))
            {
                return m_resolvedDesigns;
            }

            XmlDocument doc = DOMUtils.createRequest(Session, "CLUSTER_REQ");
            XmlElement el = doc.DocumentElement;
            el.SetAttribute("OP", "GET_DESIGNS");
            el.SetAttribute("NAME", name);
            el.SetAttribute("MERGE", "F");

            // The name is cleared before the request so that a failed transaction leaves no valid
            // cache entry; it is set only after success.
            m_resolvedDesignName = "";
            // The list must exist before the transaction, because sinkNode adds to it for each
            // BASE node.
            m_resolvedDesigns = new List<TdbDatabaseDesign>();
            xmlTransaction(doc, "CLUSTER_RES", this, this);
            // Only BASE elements that match a current member by name are collected, so call Get
            // first to fill m_members.
            m_resolvedDesignName = name;

            return m_resolvedDesigns;
        }

        public IList<TdbDatabaseDesign> GetMemberDesigns()
        {
            return GetMemberDesigns(m_name);
        }

        /// <summary>
        /// Get the common fields of the databases in the selected cluster.
        /// </summary>
        /// <returns>A list of the common fields.</returns>
        /// <exception cref="TdbException">Could not get database designs.</exception>
        public IList<TdbFieldDesign> GetCommonFields(string name)
        {
            if (name == null || name.Length == 0)
            {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }

            if (m_commonDesign != null
                && m_commonDesignName.Equals(name, StringComparison.CurrentCultureIgnoreCase))
            {
                return m_commonDesign.Fields;
            }

            XmlDocument doc = DOMUtils.createRequest(Session, "CLUSTER_REQ");
            XmlElement el = doc.DocumentElement;
            el.SetAttribute("OP", "GET_DESIGNS");
            el.SetAttribute("NAME", name);
            el.SetAttribute("MERGE", "T");

            m_commonDesignName = "";
            // Must exist before the transaction, because sinkNode forwards FIELD nodes to it.
            m_commonDesign = new TdbDatabaseDesign(Session);
            xmlTransaction(doc, "CLUSTER_RES", this, this);
            m_commonDesignName = name;

            return m_commonDesign.Fields;
        }

        public IList<TdbFieldDesign> GetCommonFields()
        {
            return GetCommonFields(m_name);
        }

        /// <summary>
        /// Implements a callback for DOM processing of the TRIP cluster responses,
        /// pulling out data from the DOM nodes as needed.
        /// </summary>
        /// <param name="node">DOM node to process.</param>
        /// <param name="arg">If null, the node belongs to an administration
        /// item and the corresponding control object will be initialized.
        /// Otherwise the node belongs to a cluster member or a design.</param>
        public void sinkNode(XmlNode node, object arg)
        {
            string nodeName = node.Name;

            // Administration Items ...
            if (nodeName.Equals("OBJECT"))
            {
                // A null arg means the OBJECT node describes this cluster itself; otherwise it is
                // a member.
                if (arg == null)
                {
                    ControlObject.sinkNode(node, arg);
                }
                else
                {
                    TdbControlObject obj = new TdbControlObject();
                    obj.sinkNode(node, arg);
                    m_members.Add(obj);
                }
            }

            // Container Members ...
            else if (nodeName.Equals("MEMBERS"))
            {
                // Passes a non-null arg so that child OBJECT nodes are added as members instead of
                // overwriting this cluster's control object.
                DOMUtils.sinkChildren(node, this, 1);
            }

            // Description ...
            else if (nodeName.Equals("COMMENT"))
            {
                m_comment = DOMUtils.getField(node);
            }

            // Ownership ...
            else if (nodeName.Equals("OWNER"))
            {
                m_owner = ((XmlElement)node).GetAttribute("VALUE").Equals("T");
            }

            // Database Designs ...
            else if (nodeName.Equals("BASE") && arg != null)
            {
                string name = ((XmlElement)node).GetAttribute("NAME");
                foreach (TdbControlObject controlObj in m_members)
                {
                    if (controlObj.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase))
                    {
                        TdbDatabaseDesign dbDesign = new TdbDatabaseDesign(Session, controlObj);
                        DOMUtils.sinkChildren(node, dbDesign, null);
                        m_resolvedDesigns.Add(dbDesign);
                        break;
                    }
                }
            }

            // Common Design ...
            else if (nodeName.Equals("FIELD"))
            {
                // Requires m_commonDesign to have been set by GetCommonFields; a FIELD node
                // arriving from any other request would throw NullReferenceException.
                m_commonDesign.sinkNode(node, 2);
            }
        }
    }

}
