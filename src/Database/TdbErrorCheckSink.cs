namespace TelraNo.Trip.Obsaria.Database
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using TelraNo.Trip.Obsaria.Utils;

    /// <summary>
    /// Phase summary for error checking
    /// </summary>
    [CLSCompliant(true)]
    public class TdbErrorCheckPhase : List<string>
    {
        private int m_phase;

        internal TdbErrorCheckPhase(int phase)
        {
            m_phase = phase;
        }

        /// <summary>
        /// Identifier (or index number) of the phase 
        /// </summary>
        public int Phase
        {
            get { return m_phase; }
        }
    }

    /// <summary>
    /// Extract errors from a TRIP database CHECK response.
    /// </summary>
    [CLSCompliant(true)]
    public class TdbErrorCheckSink : List<TdbErrorCheckPhase>, DOMSink
    {
        private Int32 m_errors;

        /// <summary>
        /// Constructor
        /// </summary>
        public TdbErrorCheckSink()
        {
            m_errors = 0;
        }

        /// <summary>
        /// Summary of the number of errors
        /// </summary>
        public Int32 Summary
        {
            get { return m_errors; }
        }
        /// <summary>
        /// Recursion target for PHASE children: the arg parameter carries the current phase, which
        /// ERROR nodes need.
        /// </summary>
        public void sinkNode(XmlNode node, object arg)
        {
            String name = node.Name;
            if (name.Equals("PHASE"))
            {
                // The phase is filled by sinking its children with itself as the argument, so
                // nested ERROR nodes land in this phase, and it is added only after all its errors
                // are collected.
                TdbErrorCheckPhase phase = new TdbErrorCheckPhase(Int32.Parse(((XmlElement)node).GetAttribute("ID")));
                DOMUtils.sinkChildren(node, this, phase);
                Add(phase);
            }
            else if (name.Equals("SUMMARY"))
            {
                // Int32.Parse throws if the ERRORS attribute is missing or not a number; a missing
                // SUMMARY leaves the count at 0.
                m_errors = Int32.Parse(((XmlElement)node).GetAttribute("ERRORS"));
            }
            else if (name.Equals("ERROR"))
            {
                ((TdbErrorCheckPhase)arg).Add(node.FirstChild.Value);
            }
        }
    }
}
