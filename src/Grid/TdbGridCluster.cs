using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Grid
{
	/// <summary>
	/// <p>
	///   This class implements management and configuration of 
	///   database sharding clusters.
	/// </p>
	/// </summary>
    [System.CLSCompliant(true)]
	public class TdbGridCluster : TdbMessageProvider, TdbControlObjectProvider, DOMSink
	{
		private TdbControlObject m_ob;
		private List<TdbGridClusterMember> m_members;

		public TdbGridCluster(TdbSession session)
			: this(session, new TdbControlObject()) {}

		public TdbGridCluster(TdbSession session, TdbControlObject ob)
			: base(session, TdbInterfaceType.GRID)
		{
			m_ob = ob;
			m_members = new List<TdbGridClusterMember>();
		}

		/// <summary>
		/// Returns object with access rules for the cluster
		/// </summary>
        public TdbControlObject ControlObject
        {
            get { return m_ob; }
        }

		/// <summary>
		/// Returns name of the cluster
		/// </summary>
        public string Name
        {
            get { return m_ob.Name;  }
            set { m_ob.Name = value; }

        }

		/// <summary>
		/// Returns cluster comment
		/// </summary>
        public string Comment
        {
            get { return m_ob.Comment; }
            set { m_ob.Comment = value; }

        }
        
		/// <summary>
		/// Returns a read-only list of the cluster members
		/// </summary>
        public IList<TdbGridClusterMember> Members
        {
            // Callers cannot change the list through this wrapper; Add is the only way to add
            // members.
            get { return m_members.AsReadOnly(); }
        }

		/// <summary>
		/// Add a new member to the cluster
		/// </summary>
        public void Add(TdbGridClusterMember member)
        {
            // The list holds a new member built from the argument, not the argument itself.
            m_members.Add(new TdbGridClusterMember(member));
        }

		/// <summary>
		/// Create a new cluster with supplied name and comment
		/// </summary>
        public void Create(string name, string comment)
        {
            // A null argument falls back to the control object's value. An empty comment is
            // allowed and then no text node is sent, but an empty name is rejected.
            string finalName     = name == null ? m_ob.Name : name;
            string finalComment  = comment == null ? m_ob.Comment : comment;

            if (finalName == null || finalComment == null
			   || finalName.Length == 0)
			{
                throw new TdbException(TdbError.INVALID_ARGUMENT);
			}

			// prepare request
			XmlDocument req = DOMUtils.createRequest(Session, "PROXY_CLUSTER_REQ");
			XmlElement inner_req = req.DocumentElement;
			inner_req.SetAttribute("OP", "CREATE");
			inner_req.SetAttribute("NAME", finalName);

			if (finalComment.Length > 0)
			{
				inner_req.AppendChild(req.CreateTextNode(finalComment));
			}

			xmlTransaction(req, "PROXY_CLUSTER_RES", this, m_ob);
        }

		/// <summary>
		/// Remove cluster configuration
		/// </summary>
		public void Remove(string name)
		{
            string finalName = name == null ? m_ob.Name : name;
			if (finalName == null || finalName.Length == 0)
			{
                throw new TdbException(TdbError.INVALID_ARGUMENT);
			}

			// prepare request
			XmlDocument req = DOMUtils.createRequest(Session, "PROXY_CLUSTER_REQ");
			XmlElement inner_req = req.DocumentElement;
			inner_req.SetAttribute("OP", "DELETE");
			inner_req.SetAttribute("NAME", finalName);

			// No target is given for the response, unlike Create, Rename and Put, which pass the
			// control object.
			xmlTransaction(req, "PROXY_CLUSTER_RES", this);
		}

		/// <summary>
		/// Remove cluster configuration
		/// </summary>
		public void Remove()
		{
		    Remove(m_ob.Name);
        }

		/// <summary>
		/// Rename the cluster
		/// </summary>
		public void Rename(string newname)
		{
			// The name sent is the control object's current name, not a parameter.
			string oldname = m_ob.Name;
            if (newname == null || newname.Length == 0 || oldname.Length == 0)
			{
                throw new TdbException(TdbError.INVALID_ARGUMENT);
			}

			// prepare request
			XmlDocument req = DOMUtils.createRequest(Session, "PROXY_CLUSTER_REQ");
			XmlElement inner_req = req.DocumentElement;
			inner_req.SetAttribute("OP", "RENAME");
			inner_req.SetAttribute("NAME", oldname);
			inner_req.SetAttribute("NEWNAME", newname);

			xmlTransaction(req, "PROXY_CLUSTER_RES", this, m_ob);
		}

		/// <summary>
		/// Fetch cluster definition and its ownership info from TRIPnxp
		/// </summary>
		public void Get()
		{
			string name = m_ob.Name;
			if (name.Length == 0)
			{
                throw new TdbException(TdbError.INVALID_ARGUMENT);
			}

			// prepare request
			XmlDocument req = DOMUtils.createRequest(Session, "PROXY_CLUSTER_REQ");
			XmlElement inner_req = req.DocumentElement;
			inner_req.SetAttribute("OP", "GET");
			inner_req.SetAttribute("NAME", name);

			// Passing this as the sink routes MEMBER entries into m_members and OBJECT into the
			// control object. The members read replace those held before.
			m_members.Clear();
			xmlTransaction(req, "PROXY_CLUSTER_RES", this, this);
		}

		/// <summary>
		/// Write the cluster members to TRIPnxp
		/// </summary>
		public void Put()
		{
			string name = m_ob.Name;
			if (name.Length == 0)
			{
                throw new TdbException(TdbError.INVALID_ARGUMENT);
			}

			// prepare request
			XmlDocument req = DOMUtils.createRequest(Session, "PROXY_CLUSTER_REQ");
			XmlElement inner_req = req.DocumentElement;
			inner_req.SetAttribute("OP", "PUT");
			inner_req.SetAttribute("NAME", name);

			// add cluster members
			foreach (TdbGridClusterMember member in m_members)
			{
				XmlElement entry = req.CreateElement("MEMBER");
				// Physical members go out as HOST plus BASE, with Name as the base name; replicas
				// only as NAME. sinkNode reads the same attributes back.
				if (member.IsPhysical)
				{
					entry.SetAttribute("TYPE", "PHYSICAL");
					entry.SetAttribute("HOST", member.Host);
					entry.SetAttribute("BASE", member.Name);
				}
				else
				{
                    entry.SetAttribute("TYPE", "REPLICA");
                    entry.SetAttribute("NAME", member.Name);
				}
				inner_req.AppendChild(entry);
			}

			xmlTransaction(req, "PROXY_CLUSTER_RES", this, m_ob);
		}

		/// <summary>
		/// Check if cluster contains node that match <i>member</i> parameter
		/// </summary>
        public bool Contains(TdbGridClusterMember member)
        {
            return m_members.Contains(member);
        }

		/// ********* INTERFACE IMPLEMENTATIONS ********** ///


		/// <inheritdoc/>
        public void sinkNode(XmlNode node, object arg)
        {
			string nodeName = node.Name;
			// GetAttribute returns an empty string for a missing attribute, so the Length checks
			// drop entries lacking HOST and BASE, or NAME; entries with any other TYPE are skipped
			// as well.
			if (nodeName.Equals("MEMBER"))
			{
				XmlElement entry = (XmlElement) node;
				string host = entry.GetAttribute("HOST");
				string baseName = entry.GetAttribute("BASE");
                string type = entry.GetAttribute("TYPE");
                // nodeName is reused here for the NAME attribute; the OBJECT branch below was
                // already chosen from the element name.
                nodeName = entry.GetAttribute("NAME");
                if (type.Equals("PHYSICAL") && host.Length > 0 && baseName.Length > 0)
                {
                    m_members.Add(new TdbGridClusterMember(host, baseName));
                }
                else if (type.Equals("REPLICA") && nodeName.Length > 0)
                {
                    m_members.Add(new TdbGridClusterMember(nodeName));
                }
			}
			else if (nodeName.Equals("OBJECT"))
			{
				m_ob.sinkNode(node, arg);
			}
        }

    }
}
