using System;
using System.Collections.Generic;
using System.Xml;

using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Facet
{
    /// <summary>
    /// A search facet is used to create a facet with multiple values. Each value contains a search clause to match.
    /// This is useful if you need a complex number of document hits, e.g. when you use soft filtering where documents score the most if they match all constraints, and a little less if any constraint is broken.
    /// If the TdbFacetSet is registered as the baseline a search facet can report how many documents match that baseline. Baseline distribution is especially useful for search facets since that is the only facet type (other than a TdbIndexCoverageFacet) that supports Soft Filtering on a server version prior to 7.1.3
    /// </summary>
    public class TdbSearchFacet : TdbFacet, DOMSink
    {
        /// <summary>
        /// statementIds and queries run in parallel: the value at position N of the response
        /// belongs to the Nth id added.
        /// </summary>
        private List<string> statementIds;
        private List<string> queries;

        private List<TdbFacetValue> values;

        /// <summary>
        /// Construct a TdbSearchFacet
        /// </summary>
        /// <param name="facetid">identifier for this facet so the correct facet can be retrieved by the TdbFacetSet</param>
        public TdbSearchFacet(string facetid)
            : base(facetid)
        {
            statementIds = new List<string>();
            queries      = new List<string>();
            values       = new List<TdbFacetValue>();
        }

        /// <summary>
        /// @see TdbFacet#setSortOrder(XQQuery.facet.TdbFacetSortOrder)
        /// @throws TdbException if the value specified for the sort order is anything other than Default.
        /// </summary>
        public override TdbFacetSortOrder SortOrder
        {
            set
            {
                if (value != TdbFacetSortOrder.Default)
                {
                    // Any order other than Default is rejected, because values have to stay in the
                    // order the statements were added.
                    throw new TdbException(TdbError.UNSUPPORTED, "Cannot assign a sort order to an instance of the TdbSearchFacet class.");
                }
                else
                {
                    base.SortOrder = value;
                }
            }

            get
            {
                return base.SortOrder;
            }
        }

        /// <summary>
        /// Adds a search statement to the TdbSearchFacet. 
        /// </summary>
        /// <param name="id">identifies this statement in subsequent retrievals of the generated facet. The ID must be unique within this facet.</param>
        /// <param name="query">the search query to generate a document set for.</param>
        public void Add(String id, String query)
        {
            queries.Add(query);
            statementIds.Add(id);
        }
        
        /// <summary>
        /// @see TdbFacet#clear()
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            // Ids, queries and values go together, so a cleared facet can be filled again.
            statementIds.Clear();
            queries.Clear();
            values.Clear();
        }

        /// <summary>
        /// @see TdbFacet#close()
        /// </summary>
        public override void Close()
        {
            Clear();
        }

        /// <summary>
        /// TdbFacetValue is the result of "executing" this facet against a particular TdbFacetSet offering a TdbRecordSet as the baseline for the execution of the facet.
        /// </summary>
        public override TdbFacetValue GetValue(int index)
        {
            if ((index < 0) || (index >= values.Count))
            {
                throw new TdbException(TdbException.ITX_INVALID_ARGUMENT, "Index out of bounds");
            }
            return values[index];
        }

        /// <summary>
        /// This method returns the type of the facet specification as it will be placed after the TdbSearchFacet element, "searchTermSet".
        /// </summary>
        /// <example>
        /// Expected XML request to a TRIP server:
        /// &lt;FACET>
        ///   &lt;SEARCH_TERM_SET>
        ///      &lt;SEARCH_TERM ID="1234">_XX=1&lt;/SEARCH_TERM>
        ///   &lt;/SEARCH_TERM_SET>
        /// &lt;/FACET>
        /// </example>
        internal override string FacetType
        {
            get
            {
                return "SEARCH";
            }
        }

        /// <summary>
        /// method to process the XML response from TRIP to a request for a search facet
        /// </summary>
        /// <param name="session">session processing this facet request.</param>
        /// <param name="node">the XML to use to create the results of the facet query.</param>
        /// <example>
        /// An example response from a TRIP server:
        /// &lt;FACET&gt;
        ///   &lt;TERM_SET COUNT="5">
        ///       &lt;VALUE NAME="0" RECS="33"/>
        ///   &lt;/TERM_SET>
        /// &lt;/FACET>
        /// </example>
        internal override void HandleResponse(TdbSession session, XmlNode node)
        {
            int terms = DOMUtils.getIntegerAttr(node, "COUNT", 0);
            // A mismatch between COUNT and the number of statements is an error, because values
            // are mapped to ids by position.
            if (terms != statementIds.Count)
            {
                throw new TdbException(TdbError.GENERAL_ERROR, "Received " + terms.ToString() + " facet values but expected " + statementIds.Count.ToString());
            }

            // Earlier values are dropped first so that repeated responses do not pile up.
            values.Clear();
            DOMUtils.sinkChildren(node, this, null);
            SetValueCount(values.Count);
        }

        /// <summary>
        /// @see TdbFacet#changedValue(TdbSession)
        /// </summary>
        internal override void OnDefinitionChanged(TdbSession session)
        {
            base.OnDefinitionChanged(session);
            ClearCommands();
            foreach (string command in queries)
            {
                //fix pokret 005740-550301
                if (SearchSet >= 0)
                {
                    string _tempCmd = command.Trim();
                    if (_tempCmd.Length > 0)
                    {
                        int _tempCmdSpaceIdx = _tempCmd.IndexOf(" ");
                        if (_tempCmdSpaceIdx < 0)  //there is no space in expression like _XX=1
                        {
                            // A query with no space, such as "_XX=1", just gets " AND {_SXX}=n"
                            // appended.
                            AddCommand(_tempCmd + " AND {_SXX}=" + SearchSet.ToString());
                        }
                        else
                        {
                            // Everything after the first space is wrapped in brackets, e.g. "FIND
                            // a OR b" with search set 3 gives "FIND (a OR b) AND {_SXX}=3".
                            _tempCmd = _tempCmd.Substring(0, _tempCmdSpaceIdx + 1) + "(" + _tempCmd.Substring(_tempCmdSpaceIdx + 1) + ") AND {_SXX}=" + SearchSet.ToString(); //insert search set before the end of search expression and close the bracket
                            AddCommand(_tempCmd);
                        }
                    }
                    else
                    {
                        throw new TdbException(TdbException.ITX_INVALID_ARGUMENT, "Empty query specified in TdbSearchFacet object");
                    }
                }
                else
                {
                    AddCommand(command);
                }
            }
        }

        /// <summary>
        /// method invoked for each node found when parsing the response XML
        /// </summary>
        /// <param name="node">DOM node.</param>
        /// <param name="arg">unused.</param>
        public void sinkNode(XmlNode node, Object arg)
        {
            // <VALUE NAME="0" RECS="33"/>
            if (node.Name.Equals("VALUE"))
            {
                long recs = 0;
                // fix 003229 
                int name  = DOMUtils.getIntegerAttr(node, "NAME", 0);
                // An empty or missing RECS gives 0, and so does an unparsable one.
                string rval = ((XmlElement) node).GetAttribute("RECS");
                if ((rval != null) && (rval.Length > 0) && (!long.TryParse(rval, out recs)))
                {
                    recs = 0;
                }

                // NAME is a position into statementIds; a missing NAME maps to the first
                // statement, and an index past the end throws.
                string id = statementIds[name];

                // 644386 retrieve baseline value
                string baselinerecords = DOMUtils.getStringAttr(node, "BASELINE_RECS");
                // As in the term list, a present but unparsable BASELINE_RECS still gives a valid
                // baseline of 0.
                if ((baselinerecords != null) && (baselinerecords.Length > 0))
                {
                    long baserecs;
                    if (!long.TryParse(baselinerecords, out baserecs))
                    {
                        baserecs = 0;
                    }

                    values.Add(new TdbFacetValue(id, recs, baserecs));
                }
                else
                {
                    values.Add(new TdbFacetValue(id, recs));
                }
            }
        }
    }
}
