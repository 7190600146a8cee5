namespace TelraNo.Trip.Obsaria.Database
{
    using System;
    using System.Xml;

    using TelraNo.Trip.Obsaria.Utils;

    /// <summary>The TdbCompressionContext class encapsulates the state needed
    /// to compress a single Base- or DataSet.</summary>
    [CLSCompliant(true)]
    public class TdbCompressionContext : DOMSink
    {
        private string m_handle;
        private string m_newname;
        private bool m_started;
        private bool m_more;
        private bool m_keep;
        private bool m_unindexed;
        private int m_max;
        private int m_current;

        /// <summary>Initializes a new instance of the
        /// TdbCompressionContext class.</summary>
        public TdbCompressionContext()
        {
            // A new context counts as not started, with more work still to do, so IsComplete is
            // false until a CONT reply reports VALUE other than "T".
            m_handle = "";
            m_newname = "";
            m_started = false;
            m_more = true;
            m_keep = true;
            m_unindexed = false;
            m_max = 0;
            m_current = 0;
        }

        /// <summary>Determines whether a compression operation has been
        /// started on this context yet.</summary>
        public bool IsStarted
        {
            get { return m_started; }
        }

        /// <summary>Determines whether the current compression operation has
        /// completed and there is no need to call Continue().</summary>
        public bool IsComplete
        {
            get { return !m_more; }
        }

        /// <summary>Determines whether the compression has caused some records
        /// to be unindexed (without an index value).</summary>
        /// <remarks>
        /// Unindexed records only occur if the 'Compress Contiguous Records'
        /// option is activated in the Base/DataSet properties dialog.
        /// </remarks>
        public bool HasUnindexedRecords
        {
            get { return m_unindexed; }
        }

        /// <summary>Gets or sets the name of the current Base or new DataSet
        /// corresponding to this context.</summary>
        public string NewName
        {
            get { return m_newname; }
            set { m_newname = value; }
        }

        /// <summary>Gets the maximum number of records in the Base or DataSet
        /// undergoing compression processing.</summary>
        public int MaxRecs
        {
            get { return m_max; }
        }

        /// <summary>Gets the progress so far in the compression operation,
        /// between zero and MaxRecs.</summary>
        public int Progress
        {
            get { return m_current; }
        }

        /// <summary>Gets or sets a value indicating whether to keep record
        /// identifiers in the destination DataSet or change them.</summary>
        public bool KeepRecordIds
        {
            get { return m_keep; }
            set { m_keep = value; }
        }

        /// <summary>Gets a value indicating the handler context of this
        /// compression context.</summary>
        internal string Context
        {
            get { return m_handle; }
        }

        /// <summary>
        /// Implements a callback for DOM processing of the TRIP administration
        /// responses, pulling out data from the DOM nodes as needed.
        /// </summary>
        /// <param name="node">DOM node to process.</param>
        /// <param name="arg">Not used.</param>
        public void sinkNode(XmlNode node, object arg)
        {
            string name = node.Name;
            m_started = true;
            if (name.Equals("HANDLE"))
            {
                XmlElement el = (XmlElement)node;
                m_handle = el.GetAttribute("ID");
                // Int32.Parse throws if MAX is missing or not numeric, because GetAttribute
                // returns "" for an absent attribute.
                m_max = Int32.Parse(el.GetAttribute("MAX"));
                m_unindexed = el.GetAttribute("VALUE").Equals("T");
            }
            else if (name.Equals("CONT"))
            {
                XmlElement el = (XmlElement)node;
                // The operation ends as soon as VALUE is anything other than "T", including when
                // it is missing.
                m_more = el.GetAttribute("VALUE").Equals("T");
                m_max = Int32.Parse(el.GetAttribute("MAX"));
                // In CONT, the ID attribute holds the current record count, unlike HANDLE, where
                // ID is the handle.
                m_current = Int32.Parse(el.GetAttribute("ID"));
            }
        }
    }

}
