namespace TelraNo.Trip.Obsaria.Database
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using TelraNo.Trip.Obsaria.Session;
    using TelraNo.Trip.Obsaria.Utils;

    /// <summary>
    /// Find available locations according to file manager settings.
    /// </summary>
    public class TdbLocations:TdbMessageProvider, DOMSink
    {
        private Dictionary<string, string> m_priv = new Dictionary<string, string>();
        private Dictionary<string, string> m_unpriv = new Dictionary<string, string>();
        private Dictionary<string, string> m_group = new Dictionary<string, string>();
        private Dictionary<string, string> m_merged = new Dictionary<string, string>();

        /// <summary>
        /// Get a list of available references for the supplied session.
        /// </summary>
        /// <param name="session">TRIP database interface session</param>
        /// <exception cref="TdbException">Invalid session</exception>
        public TdbLocations(TdbSession session)
            : base(session, TdbInterfaceType.PHYSICAL)
        {
            // The PATHS request is only sent for sessions holding file manager or system manager
            // rights.
            if (!(session.IsFileManager || session.IsSystemManager))
                throw new TdbException(TdbError.GENERAL_ERROR, "File manager privileges are required.");
            XmlDocument request = DOMUtils.createRequest(Session, "RCS_REQ");
            request.DocumentElement.SetAttribute("OP", "PATHS");
            xmlTransaction(request, "RCS_RES", this, this);
            // The merge order is unprivileged, then group, then privileged, so the same location
            // name at a higher level overrides the lower one.
            foreach (string key in m_unpriv.Keys)
            {
                m_merged[key] = m_unpriv[key];
            }
            foreach (string key in m_group.Keys)
            {
                m_merged[key] = m_group[key];
            }
            foreach (string key in m_priv.Keys)
            {
                m_merged[key] = m_priv[key];
            }
        }

        /// <summary>
        /// Gets the names of all available locations.
        /// </summary>
        public string[] LocationNames
        {
            get
            {
                int count = 0;
                // Sized to the merged count; the names are sorted so callers get a stable order
                // regardless of dictionary ordering.
                string[] names = new string[m_merged.Count];
                foreach (string key in m_merged.Keys)
                {
                    names[count++] = key;
                }
                Array.Sort(names);
                return names;
            }
        }

        /// <summary>
        /// Get the path for the specified location name.
        /// </summary>
        /// <param name="name">location name</param>
        /// <returns>Resolved path</returns>
        public string GetLocationPath(string name)
        {
            // Lookup is case-sensitive, and an unknown name gives null rather than an exception.
            if (m_merged.ContainsKey(name)) return m_merged[name];
            return null;
        }
        public void sinkNode(XmlNode node, object arg)
        {
            if (node.Name.Equals("RCS"))
            {
                string name = DOMUtils.getStringAttr(node, "NAME");
                string path=DOMUtils.getStringAttr(node, "VALUE");
                string level = DOMUtils.getStringAttr(node, "LEVEL");
                // LEVEL "P" marks a privileged location and "G" a group location; any other value,
                // including a missing one, is treated as unprivileged. A repeated name within one
                // level throws.
                if (level.Equals("P"))
                    m_priv.Add(name, path);
                else if (level.Equals("G"))
                    m_group.Add(name, path);
                else
                    m_unpriv.Add(name, path);
            }
        }
    }
}
