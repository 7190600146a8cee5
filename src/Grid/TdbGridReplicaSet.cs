using System;
using System.Collections.Generic;
using System.Xml;
using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Grid
{
    /// <summary>
    /// Creation of a replica set of Grid nodes that are used as primary/secondary sites
    /// for dataset replication.
    /// All Grid replica set member names must be unique, so that members can be given the
    /// host + Trip Base name pair as unambiguous address.
    /// </summary>
    [CLSCompliant(true)]
    public class TdbGridReplicaSet : TdbMessageProvider, TdbControlObjectProvider, DOMSink
    {
        private TdbControlObject m_ob;
        private List<TdbGridReplicaSetMember> m_members;

        /// <summary>
        /// A fresh control object starts without a name, so Name must be set before the
        /// parameterless operations.
        /// </summary>
        public TdbGridReplicaSet(TdbSession session) : this(session, new TdbControlObject())
        { }

        public TdbGridReplicaSet(TdbSession session, TdbControlObject ob) : base(session, TdbInterfaceType.GRID)
        {
            m_ob = ob;
            m_members = new List<TdbGridReplicaSetMember>();
        }

        /// <summary>
        /// Replica set name is used as a parameter when creating replication targets and rules.
        /// </summary>
        public string Name
        {
            get
            {
                return m_ob.Name;
            }
            set
            {
                m_ob.Name = value;
            }
        }

        public string Comment
        {
            get
            {
                return m_ob.Comment;
            }
            set
            {
                m_ob.Comment = value;
            }
        }

        public TdbControlObject ControlObject
        {
            get
            {
                return m_ob;
            }
        }

        public System.Collections.Generic.IList<TdbGridReplicaSetMember> Members
        {
            get
            {
                // Callers get a read-only view, so members are added only through Add or a GET
                // response.
                return m_members.AsReadOnly();
            }
        }

        public bool Contains(TdbGridReplicaSetMember member)
        {
            return m_members.Contains(member);
        }

        public void Add(TdbGridReplicaSetMember member)
        {
            m_members.Add(member);
        }

        /// <summary>
        /// Creates the new replication alias set.
        /// </summary>
        public void Create(string name, string comment)
        {
            // Null or empty names are rejected before any request is built.
            if (name == null || name.Length == 0)
            {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }

            var doc = DOMUtils.createRequest(Session, "PROXY_REPSET_REQ");
            var n = doc.DocumentElement;

            n.SetAttribute("OP", "CREATE");
            n.SetAttribute("NAME", name);

            // The comment travels as the request element's text and is left out when null or
            // empty.
            if (comment != null && comment.Length > 0)
            {
                n.AppendChild(doc.CreateTextNode(comment));
            }

            xmlTransaction(doc, "PROXY_REPSET_RES", this, m_ob);
        }

        /// <summary>
        /// Creates the replication alias set from the elements.
        /// </summary>
        public void Create()
        {
            Create(m_ob.Name,m_ob.Comment);
        }

        /// <summary>
        /// Deletes the replication alias set.
        /// </summary>
        public void Remove(string name)
        {
            if (name == null || name.Length == 0)
            {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }

            XmlDocument doc = DOMUtils.createRequest(Session, "PROXY_REPSET_REQ");
            XmlElement n = doc.DocumentElement;

            n.SetAttribute("OP", "DELETE");
            n.SetAttribute("NAME", name);

            // No sink is passed, so nothing from the DELETE response updates this object.
            xmlTransaction(doc, "PROXY_REPSET_RES", this);
        }

        /// <summary>
        /// Deletes the replication alias set.
        /// </summary>
        public void Remove()
        {
            Remove(m_ob.Name);
        }

        /// <summary>
        /// Renames the replication alias set
        /// </summary>
        public void Rename(string newname)
        {
            // Both names must be non-empty. The current name identifies the set and NEWNAME is its
            // replacement.
            if (newname == null || newname.Length == 0 || m_ob.Name.Length == 0)
            {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }

            XmlDocument doc = DOMUtils.createRequest(Session, "PROXY_REPSET_REQ");
            XmlElement n = doc.DocumentElement;

            n.SetAttribute("OP", "RENAME");
            n.SetAttribute("NAME", m_ob.Name);
            n.SetAttribute("NEWNAME", newname);

            xmlTransaction(doc, "PROXY_REPSET_RES", this, m_ob);
        }

        /// <summary>
        /// Fetches the replication alias set.
        /// </summary>
        public void Get(string name)
        {
            if (name == null || name.Length == 0)
            {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }

            XmlDocument doc = DOMUtils.createRequest(Session, "PROXY_REPSET_REQ");
            XmlElement n = doc.DocumentElement;

            n.SetAttribute("OP", "GET");
            n.SetAttribute("NAME", name);

            // Only GET passes this object as the sink, so only GET reads members from the
            // response, in place of those held before. The other operations update just the
            // control object.
            m_members.Clear();
            xmlTransaction(doc, "PROXY_REPSET_RES", this, this);
        }

        /// <summary>
        /// Fetches the replication alias set.
        /// </summary>
        public void Get()
        {
            Get(m_ob.Name);
        }

        /// <summary>
        /// Replaces the replication alias set.
        /// </summary>
        public void Put()
        {
            // PUT addresses the set by the name held in the control object, so it must be set
            // first.
            if (m_ob.Name.Length == 0)
            {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }

            XmlDocument doc = DOMUtils.createRequest(Session, "PROXY_REPSET_REQ");
            XmlElement n = doc.DocumentElement;

            n.SetAttribute("OP", "PUT");
            n.SetAttribute("NAME", m_ob.Name);

            // Sends the full local member list as MEMBER children, each addressed by its host and
            // base pair. An empty list sends PUT with no members.
            foreach (TdbGridReplicaSetMember member in m_members)
            {
                XmlElement m = doc.CreateElement("MEMBER");
                m.SetAttribute("HOST", member.Host);
                m.SetAttribute("BASE", member.Name);
                n.AppendChild(m);
            }

            xmlTransaction(doc, "PROXY_REPSET_RES", this, m_ob);
        }

        /// <summary>
        /// Called for each node of a response. MEMBER entries are appended to the member list and
        /// OBJECT nodes go to the control object; any other node name is ignored.
        /// </summary>
        public void sinkNode(XmlNode node, object arg)
        {
            string nodeName = node.Name;

            if (nodeName.Equals("MEMBER"))
            {
                XmlElement n = (XmlElement)node;
                string host = n.GetAttribute("HOST");
                string name = n.GetAttribute("BASE");

                // GetAttribute returns an empty string for a missing attribute, so a member
                // lacking either HOST or BASE is skipped.
                if (host.Length > 0 && name.Length > 0)
                {
                    m_members.Add(new TdbGridReplicaSetMember(host, name));
                }
            }
            else if (nodeName.Equals("OBJECT"))
            {
                m_ob.sinkNode(node, arg);
            }
        }
    }
}
