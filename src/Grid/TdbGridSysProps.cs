/*
 * Keeps a local copy of the grid system properties as string name-value pairs, plus a set of names
 * marked for deletion, and exchanges them with the server through PROXY_SYSPROPS_REQ. Get empties
 * both maps and refills the values from PROPERTY elements in the reply through sinkNode. Put sends
 * every known or marked name back to the server. Every read goes through GetProperty, which hides
 * marked names, so a removed property reads as null until it is set again or unmarked. Typed
 * accessors store booleans as "T" or "F".
 */
namespace TelraNo.Trip.Obsaria.Grid
{
    using System;
    using System.Xml;
    using System.Collections.Generic;
    using System.Linq;
    using TelraNo.Trip.Obsaria.Utils;
    using TelraNo.Trip.Obsaria.Session;

    [CLSCompliant(true)]
    public class TdbGridSysProps : TdbMessageProvider, DOMSink
    {
        /// <summary>
        /// A value can be null here, since the indexer setter stores whatever it is given.
        /// </summary>
        private Dictionary<string, string> m_props;
        /// <summary>
        /// Used as a set: only the keys are checked, and every stored value is true.
        /// </summary>
        private Dictionary<string, bool> m_deletes;

        public TdbGridSysProps(TdbSession session)
        : base(session, TdbInterfaceType.GRID)
        {
            m_props   = new Dictionary<string, string>();
            m_deletes = new Dictionary<string, bool>();
        }

        public string
        this[string name]
        {
            get
            {
                return GetProperty(name);
            }

            set
            {
                SetProperty(name, value);
            }
        }


        public IDictionary<string, string>
        Properties
        {
            get
            {
                // Builds a fresh dictionary so that caller edits never reach the local state. For
                // example, with A="1" and B="2" where B is marked, the result is just A="1". A
                // name set to null is still listed, with a null value.
                Dictionary<string, string> clone = new Dictionary<string, string>();
                foreach (string name in m_props.Keys)
                {
                    string val = m_props[name];
                    if (!m_deletes.ContainsKey(name))
                    {
                        clone[name] = val;
                    }
                }
                return clone;
            }
        }


        // Setting federated login parameters for the Database Grid.

        public string
        AuthenticationServer
        {
            get
            {
                return GetProperty("AUTHSERVER");
            }

            set
            {
                SetProperty("AUTHSERVER", value);
            }
        }

        public string
        AnonymousUser
        {
            get
            {
                return GetProperty("ANONYMOUSUSER");
            }

            set
            {
                SetProperty("ANONYMOUSUSER", value);
            }
        }

        public string
        AnonymousPassword
        {
            get
            {
                return GetProperty("ANONYMOUSPASSWORD");
            }

            set
            {
                SetProperty("ANONYMOUSPASSWORD", value);
            }
        }

        // Setting logging options for the Database Grid.

        public bool
        ConsoleLogging
        {
            get
            {
                // Any stored value other than exactly "T", such as "F" or "t", reads as false, as
                // does an absent or removed property.
                return GetBooleanProperty("CONSOLE");
            }

            set
            {
                SetBooleanProperty("CONSOLE", value);
            }
        }

        public bool
        DebugMessages
        {
            get
            {
                return GetBooleanProperty("DEBUG");
            }

            set
            {
                SetBooleanProperty("DEBUG", value);
            }
        }

        //====================
        // Various functions
        //====================

        public void
        Remove(string name)
        {
            // A name can be marked even if it is not in m_props; Put sends its removal as well.
            m_deletes[name] = true;
        }

        public void
        Unremove(string name)
        {
            // Unremoving a name that was never marked does nothing.
            if (m_deletes.ContainsKey(name))
            {
                m_deletes.Remove(name);
            }
        }

        public void
        Get()
        {
            XmlDocument xml = DOMUtils.createRequest(base.Session, "PROXY_SYSPROPS_REQ");
            xml.DocumentElement.SetAttribute("OP", "GET");
            // Clearing m_deletes as well throws away removals that were marked but never sent by
            // Put.
            m_props.Clear();
            m_deletes.Clear();
            base.xmlTransaction(xml, "PROXY_SYSPROPS_RES", this, this);
        }

        public void
        Put()
        {
            XmlDocument xml = DOMUtils.createRequest(base.Session, "PROXY_SYSPROPS_REQ");
            XmlElement  r   = xml.DocumentElement; 
            r.SetAttribute("OP", "PUT");
            // Every known or marked property is sent, not just the changed ones, and each goes out
            // either as DELETE or with a value.
            foreach (string name in m_props.Keys.Union(m_deletes.Keys))
            {
                // GetValueOrDefault gives null for a name that is only marked, and that name then
                // goes out as DELETE.
                string val = m_props.GetValueOrDefault(name);
                XmlElement e = xml.CreateElement("PROPERTY");
                e.SetAttribute("NAME", name);
                // An empty or null value counts as a delete, so setting "" or null removes the
                // property on the server.
                if (m_deletes.ContainsKey(name) || String.IsNullOrEmpty(val))
                {
                    e.SetAttribute("DELETE", "T");
                }
                else
                {
                    e.SetAttribute("VALUE", val);
                }
                r.AppendChild(e);
            }
            // Neither map is changed afterwards, so marked names keep reading as null and are sent
            // as DELETE again on the next Put.
            base.xmlTransaction(xml, "PROXY_SYSPROPS_RES", this);
        }

        public void
        sinkNode(XmlNode node, object arg)
        {
            String elemName = node.Name;
            if (elemName.Equals("PROPERTY"))
            {
                XmlElement e     = (XmlElement) node;
                String     name  = e.GetAttribute("NAME");
                String     val   = e.GetAttribute("VALUE");
                if (e.GetAttribute("ENCRYPTED").Equals("T"))
                {
                    throw new NotImplementedException ();
                }
                // If the reply repeats a NAME, the last value wins. A missing VALUE stores "",
                // which reads back as "" but is sent as DELETE by Put.
                m_props[name] = val;
            }
        }


        //
        // Private functions
        //
        private string
        GetProperty(string name)
        {
            string val = null;
            if (m_props.ContainsKey(name))
            {
                val = m_props[name];
            }
            // A null value counts as absent, the same as a marked name. For example, after
            // this["X"] = null, this["X"] is null even though Properties still lists X.
            if (val == null || m_deletes.ContainsKey(name))
            { 
                return null;
            }
            return val;
        }

        private bool
        GetBooleanProperty(string name)
        {
            String val = GetProperty(name);
            return (val != null && val.Equals("T"));
        }

        private int
        GetIntegerProperty(string name)
        {
            String val = GetProperty(name);
            // An absent or removed property gives 0, and a value that is not numeric makes
            // Int32.Parse throw FormatException.
            return (val == null) ? 0 : Int32.Parse(val);
        }

        private void
        SetProperty(string name, string val)
        {
            m_props[name] = val;
            // Clears any delete mark, so Remove followed by a set makes the new value visible
            // again.
            Unremove(name);
        }

        private void
        SetBooleanProperty(string name, bool val)
        {
            SetProperty(name, (val) ? "T" : "F");
        }

        private void
        SetIntegerProperty(string name, int val)
        {
            // The int is turned into its decimal text, so 8080 is stored as "8080".
            SetProperty(name, val + "");
        }
    }
}
