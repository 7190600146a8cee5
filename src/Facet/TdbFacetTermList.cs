using System;
using System.Xml;

using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Logging;
using TelraNo.Trip.Obsaria.Ccl;

using TelraNo.Trip.Obsaria.Utils;


namespace TelraNo.Trip.Obsaria.Facet {
    /// <summary>
    /// A specialized version of a TdbTermList that also supports baselines.
    /// </summary>
    class TdbFacetTermList : TdbTermList {
        /// <summary>
        /// Constructs a new instance of the TdbFacetTermList. This supports the ability to retrieve terms from the
        /// database on a block by block basis
        /// </summary>
        /// <param name="session">the session to use when fetching terms from the database.</param>
        /// <param name="tsid">the termset ID of the underlying term set on which this list is based. This should be cached on the TRIP server.</param>
        /// <param name="termCount">the total number of terms in the list.</param>
        /// <param name="fetchBlockSize">the number of terms to fetch in each request to the server.</param>
        /// <param name="useOnDemandDisplay">true if the facet values for this termlist would change when marked.</param>
        /// <param name="idletimeout">the number of seconds that TRIP should keep this termset in memory while it is idle.</param>
        internal TdbFacetTermList(TdbSession session, int tsid, int termCount, int fetchBlockSize, Boolean useOnDemandDisplay, int idletimeout) {
            // A block size below 1 falls back to 10 terms per fetch; larger values pass through
            // unchanged, so any upper cap has to be applied by the caller.
            InitNewList(session, tsid, termCount, useOnDemandDisplay, fetchBlockSize < 1 ? 10 : fetchBlockSize, idletimeout);
        }

        /// <summary>
        /// method invoked when XML termset encountered in response from server.
        /// </summary>
        /// <param name="node">the node encountered.</param>
        /// <param name="arg">argument specified to the sinkChildren method.</param>
        public override void sinkNode(System.Xml.XmlNode node, Object arg) {
            // 644386 be backwards compatible with pre 7.2.4 termset XML
            if (node.Name.Equals("VALUE")) {
                string term = DOMUtils.getStringAttr(node, "NAME");
                long recs = DOMUtils.getLongAttr(node, "RECS", 0);

                // A missing or empty BASELINE_RECS gives a term without a baseline, while a
                // present but unparsable one gives a baseline of 0 that still counts as valid.
                string baselinerecords = DOMUtils.getStringAttr(node, "BASELINE_RECS");
                if ((baselinerecords != null) && (baselinerecords.Length > 0)) {
                    long baserecs;
                    if (!Int64.TryParse(baselinerecords, out baserecs)) {
                        baserecs = 0;
                    }

                    Add(new TdbTerm(term, recs, baserecs));
                } else {
                    Add(new TdbTerm(term, recs));
                }
            } else if (node.Name.Equals("TERMSET_TERM")) {
                // TERMSET_TERM carries the same attributes as VALUE and is parsed the same way, so
                // both element names yield identical terms.
                string term = DOMUtils.getStringAttr(node, "NAME");
                long recs = DOMUtils.getLongAttr(node, "RECS", 0);

                // backwards compatibility with old reasons for existence of TERMSET_TERM
                string baselinerecords = DOMUtils.getStringAttr(node, "BASELINE_RECS");
                if ((baselinerecords != null) && (baselinerecords.Length > 0)) {
                    long baserecs;
                    if (!Int64.TryParse(baselinerecords, out baserecs)) {
                        baserecs = 0;
                    }

                    Add(new TdbTerm(term, recs, baserecs));
                } else {
                    Add(new TdbTerm(term, recs));
                }
            } else {
                // Any other element is left to the base term list, which keeps its own handling of
                // the XML.
                base.sinkNode(node, arg);
            }
        }

    }
}
