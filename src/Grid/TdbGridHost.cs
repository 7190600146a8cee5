/*
 * Holds one grid host's settings (name, ini file, port, timeout) and its publications, and gets,
 * puts or deletes them on the server through PROXY_HOST_REQ requests. Each operation sets OP and
 * runs a transaction with the host itself as the sink, so reply elements come back through
 * sinkNode. There, PUB elements append publications and a HOST element overwrites the settings.
 * Publications hands out a read-only view, while Add stores a copy of the publication it is given.
 */
namespace TelraNo.Trip.Obsaria.Grid
{
    using System;
    using System.Xml;
    using System.Collections.Generic;
    using TelraNo.Trip.Obsaria.Utils;
    using TelraNo.Trip.Obsaria.Session;
    using TelraNo.Trip.Obsaria.Control;

    [CLSCompliant(true)]
    public class TdbGridHost : TdbMessageProvider, DOMSink
    {
        // The name
        private string                      m_name       = "";
        private string                      m_inifile    = "";
        // The port on the host to connect to
        private int                         m_port;
        // The timeout for this host
        private int                         m_timeout;
        // The publications for this host.
        private List<TdbGridHostPublication>m_pubs       = new List<TdbGridHostPublication>();

        public TdbGridHost(TdbSession session, string name)
        : base(session, TdbInterfaceType.GRID)
        {
            m_name = name;
        }

        public TdbGridHost(TdbSession session)
        : base(session, TdbInterfaceType.GRID)
        {
        }

        public string
        Name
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

        public string
        IniFile
        {
            get
            {
                return m_inifile;
            }

            set
            {
                m_inifile = value;
            }
        }

        public int
        Port
        {
            get
            {
                return m_port;
            }

            set
            {
                m_port = value;
            }
        }

        public int
        Timeout
        {
            get
            {
                return m_timeout;
            }

            set
            {
                m_timeout = value;
            }
        }

        public IList<TdbGridHostPublication>
        Publications
        {
            get
            {
                // AsReadOnly wraps the list rather than copying it, so callers cannot add through
                // this view but do see later changes.
                return m_pubs.AsReadOnly();
            }
        }

        internal void
        Add(TdbGridHostPublication pub)
        {
            // Storing a copy means later changes made through the caller's object's Database or
            // Cluster setters do not reach this host's list.
            m_pubs.Add(new TdbGridHostPublication(pub));
        }

        public void
        Get()
        {
            XmlDocument xmlReq = DOMUtils.createRequest(base.Session, "PROXY_HOST_REQ");
            XmlElement request = xmlReq.DocumentElement;
            request.SetAttribute("OP", "GET");
            // Get and Remove identify the host by NAME, while Put sends the same value as ADDRESS.
            // ADDRESS is the attribute that sinkNode reads back into m_name.
            request.SetAttribute("NAME", m_name);
            // The host is both the message provider and the sink, so the reply is fed back into
            // sinkNode here; the publications read replace those held before.
            m_pubs.Clear();
            base.xmlTransaction(xmlReq, "PROXY_HOST_RES", this, this);
        }

        public void
        Put()
        {
            XmlDocument xmlReq = DOMUtils.createRequest(base.Session, "PROXY_HOST_REQ");
            XmlElement  r      = xmlReq.DocumentElement;
            r.SetAttribute("OP", "PUT");
            r.SetAttribute("ADDRESS", m_name);
            r.SetAttribute("INIFILE", m_inifile);
            // Port and timeout go out as integers, and both are 0 if they were never set.
            DOMUtils.setIntegerAttr(r, "PORT", m_port);
            DOMUtils.setIntegerAttr(r, "TIMEOUT", m_timeout);
            // Unlike Get, Put does not clear the list first, so any PUB elements in this reply are
            // added to the publications already held.
            base.xmlTransaction(xmlReq, "PROXY_HOST_RES", this, this);
        }


        public void
        Remove()
        {
            XmlDocument xmlReq = DOMUtils.createRequest(base.Session, "PROXY_HOST_REQ");
            XmlElement  r      = xmlReq.DocumentElement;
            r.SetAttribute("OP", "DELETE");
            r.SetAttribute("NAME", m_name);
            base.xmlTransaction(xmlReq, "PROXY_HOST_RES", this, this);
        }
		
        public void
        sinkNode(XmlNode node, object arg)
        {
            String elemName = node.Name;
            // Every node passed in must be an element, or this cast throws InvalidCastException.
            XmlElement e    = (XmlElement) node;
            if (elemName.Equals("PUB"))
            {
                String db      = e.GetAttribute("BASE");
                String cluster = e.GetAttribute("CLUSTER");
                // GetAttribute returns "" for a missing attribute, so a PUB lacking either BASE or
                // CLUSTER is skipped.
                if (db.Length > 0 && cluster.Length > 0)
                {
                    m_pubs.Add(new TdbGridHostPublication(db, cluster));
                }
            }

            else if (elemName.Equals("HOST"))
            {
                m_name     = e.GetAttribute("ADDRESS");
                m_inifile  = e.GetAttribute("INIFILE");
                // A missing or empty PORT or TIMEOUT makes Int32.Parse throw FormatException, and
                // by then the name and ini file have already been overwritten.
                m_port     = Int32.Parse(e.GetAttribute("PORT"));
                m_timeout  = Int32.Parse(e.GetAttribute("TIMEOUT"));
            }
        }
    }
}
