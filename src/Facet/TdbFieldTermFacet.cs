using System;
using System.Xml;

using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Facet {
	///	<summary>
	///	This class creates a facet based on a specific database field and a termset mask specification.
    /// </summary>
    public class TdbFieldTermFacet : TdbFacet {
        private int displayOrderId;
        private String mask = "#";
        private TdbFacetTermList termlist;
        private Boolean inlineTermSet = true;
        private int fetchBlockSize = 100;

		///	<summary>
		///	This constructor returns a TdbFieldTermFacet instance that is based on the field queried on, using the default mask.
        /// </summary>
        /// <param name="fieldname">Field name to facet over.</param>
        public TdbFieldTermFacet(String fieldname) : base(fieldname) {
            Initialize(null, fieldname, "#");
        }

		///	<summary>
		///	This constructor returns a TdbFieldTermFacet instance that is based on the field
		///	queried on and has a mask. <br/>
        /// </summary>
        /// <param name="fieldname">Field/Attribute name to facet over (within a CDS index)</param>
        /// <param name="mask">Term mask.</param>
        public TdbFieldTermFacet(String fieldname, String mask) : base(fieldname) {
            Initialize(null, fieldname, mask);
        }

		///	<summary>
		///	Clears this facet and releases all resources.
        /// </summary>
        public override void Clear() {
            base.Clear();
            displayOrderId = 0;
            SetValueCount(0);
            if (termlist != null) {
                // Term sets tied to a baseline are only cleared, not closed, because the baseline
                // still relies on them; other term sets are closed to release them.
                if (RegisterBaseline || UseBaseline) {
                    // 644386 do not close termsets associated with a baseline
                    termlist.Clear();
                } else {
                    termlist.Close();
                }
                termlist = null;
            }
        }

		///	<summary>
		///	Clears this facet and releases all resources.
        /// </summary>
		///	<version> 8.4.3621.1 - (AS4143-1 2025-12-16 09:00:17Z)</version>
        public override void Close() {
            Clear();
        }

		///	<summary>
		///	Returns the facet value at the given index.
        /// </summary>
		///	<version> 8.4.3621.1 - (AS4143-1 2025-12-16 09:00:17Z)</version>
        public override TdbFacetValue GetValue(int index) {
            // ValueCount is the number of terms taken from the last response, so before any
            // response every index is out of bounds.
            if (index < 0 || index >= ValueCount) {
                throw new TdbException(TdbException.ITX_INVALID_ARGUMENT, "Index out of bounds");
            }

            TelraNo.Trip.Obsaria.Ccl.TdbTerm term = termlist[index];
            if (term.IsBaselineValid) {
                return new TdbFacetValue(term.Term, term.LongRecordCount, term.LongBaselineCount);
            } else {
                return new TdbFacetValue(term.Term, term.LongRecordCount);
            }
        }

        private void Initialize(TdbSession session, String fieldname, String mask) {
            displayOrderId = 0;
            SetValueCount(0);
            // An existing facet needs no field name, and its commands are cleared but not rebuilt
            // because its options cannot be changed here.
            if (!OpenExisting) {
                if (fieldname == null || fieldname.Length == 0) {
                    throw new TdbException(TdbException.ITX_INVALID_ARGUMENT, "No field name supplied to TdbFieldTermFacet");
                }
            }
            ClearCommands();

            if (OpenExisting) {
                // the facet options for an existing facet cannot be changed directly (they must be updated). 
                return;
            }

            // if mask is not specified set it to the default value for a TdbFieldTermFacet.
            // For code clarity, please do not simplify the next if-statement.
            String overridemask = "#";
            // A null, empty or whitespace-only mask falls back to "#"; a non-blank mask is kept
            // untrimmed.
            if ((mask != null) && (mask.Trim().Length > 0)) {
                overridemask = mask;
            }
            // add the field to the standard TSS command
            Boolean supportsBaselines = false;
            if (session != null) {
                supportsBaselines = session.SupportsFeature(TdbTripFeature.KernelFacetBaselines);
            }

            this.mask = overridemask;
            String facetpart = "";
            // Without kernel baseline support the {_DIS} prefix is added and the facet is sent as
            // a plain command string.
            if (!supportsBaselines) {
                facetpart = "{_DIS} ";
            }
            if (SearchSet >= 0) {
                facetpart += "{_SXX}=" + SearchSet + " ";
            }
            facetpart += fieldname + "=" + overridemask;
            // With both limits set the clause is a range, e.g. lower 5 and upper 50 give "
            // {_FRQ}=5 {_FTL} 50"; with one set it becomes ">=5" or "<=50".
            if (LowerFrequencyLimit > 0 || UpperFrequencyLimit > 0) {
                facetpart += " {_FRQ}";
                if (LowerFrequencyLimit > 0 && UpperFrequencyLimit > 0) {
                    facetpart += "=" + LowerFrequencyLimit + " {_FTL} " + UpperFrequencyLimit;
                } else {
                    if (LowerFrequencyLimit > 0) {
                        facetpart += ">=" + LowerFrequencyLimit;
                    } else {
                        facetpart += "<=" + UpperFrequencyLimit;
                    }
                }
            }
            if (supportsBaselines) {
                AddCommand(new TdbFacetCommand(facetpart, this.SortOrder, this.BaselineAtEnd));
            } else {
                // for the server version that does not directly support baselines we have to use the command filterset fields order by frequency instead
                // however, that technique does not support baselines
                switch (SortOrder) {
                    // Only a frequency order adds frequency sorting (REVERSED gives its direction);
                    // any other sort order adds nothing to the plain command.
                    case TdbFacetSortOrder.FrequencyAscending:
                    case TdbFacetSortOrder.FrequencyDescending:
                        facetpart += " {_SOR}={_FRQ}";
                        break;
                }
                AddCommand(facetpart);
            }
        }

		///	<summary>
		///	This method returns the type of the facet as a String. <br/>
		///	This method must be overridden by subclasses and should return the type of
		///	the facet as a String.
		///	This string will be placed inside a child element of the FACET_SPEC
		///	element in the XML request sent to TRIP. The overriding method must also
		///	provide the XML format of any addition configuration options the facet may
		///	have through customizing the XmlElement for the FACET_SPEC
		///	passed to the customizeRequest method.
        /// </summary>
        internal override string FacetType {
            get {
                return "TERMLIST";
            }
        }

		///	<summary>
		///	This property sets the number of terms retrieved per request from the server. The number must be greater than 0 and is
		///	capped at 10000 (silently).
        /// </summary>
        public int FetchSize {
            get {
                return fetchBlockSize;
            }
            set { // SetFetchSize
                // Values below 1 become 10 and values above 10000 become 10000, e.g. 0 gives 10
                // and 25000 gives 10000; an existing term list picks up the new size at once.
                fetchBlockSize = (value < 1 ? 10 : (value > 10000 ? 10000 : value));
                if (termlist != null) {
                    termlist.SetBlockSize(fetchBlockSize);
                }
            }
        }

		///	<summary>
        /// @return the termset mask used in this facet.
        /// </summary>
        protected internal String Mask {
            get {
                return mask;
            }
        }

		///	<summary>
		///	This method is responsible for interpreting the XML response from the server and creating the facet values from the response.
		///
		///	The facet specific sections are nested inside a FACET element.
		///	<code>
		/// &lt;FACET>
		///	  &lt;TERM_FACET MASK='$B ?'>
		///	  &lt;TERMSET COST='8' COUNT='1' INLINE='true'>
		///	    &lt;TERMSET_TERM NAME='A' RECS='392' />
		///	  &lt;/TERMSET>
		///	  &lt;/TERM_FACET>
		///	&lt;/FACET>
		/// </code>
        /// </summary>
        /// <param name="session"></param>
        /// <param name="node"></param>
        internal override void HandleResponse(TdbSession session, XmlNode node) {
            // A non-inline term set turns on on-demand display in the term list built below.
            this.inlineTermSet = DOMUtils.getBooleanAttr(node, "INLINE", true);
            // number of distinct facet values for this server request
            int termCount = DOMUtils.getIntegerAttr(node, "COUNT", 0);
            int updateCount = DOMUtils.getIntegerAttr(node, "UPDATE_COUNT", -1);

            this.displayOrderId = DOMUtils.getIntegerAttr(node, "TERMSET_ID", -1);
            // The TERMSET_ID attribute becomes the display order ID and the server termset ID; it
            // is -1 when absent.
            termlist = new TdbFacetTermList(session, this.displayOrderId, termCount, fetchBlockSize, !inlineTermSet, this.Timeout);

            DOMUtils.sinkChildren(node, termlist, null);
            // ValueCount follows the terms actually parsed, not the COUNT attribute.
            SetValueCount(termlist.Count);
            SetUpdateValueCount(updateCount);
        }
        internal override void OnDefinitionChanged(TdbSession session) {
            base.OnDefinitionChanged(session);

            // Rebuilds the commands from the current name and mask so that definition changes take
            // effect; the session decides the baseline syntax.
            Initialize(session, this.Name, Mask);
        }
    }
}
