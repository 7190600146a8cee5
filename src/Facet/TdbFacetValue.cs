using System;

//VERSIONINSERT

namespace TelraNo.Trip.Obsaria.Facet {
	///	<summary>
	///	This class represents a single facet value for a specific index of a facet object.
	///	</summary>
	///	<remarks>There should be one instance of this class for every valid index into a facet.
	///	The instances of this class provide access to the facet value string and the number of
	///	records that match that facet value.<br/>
	///	Any instance of this class should be something on which you can invoke the ToString() method to get the
	///	facet value itself.
	///	</remarks>
	///	<version> 8.4.3621.1 - (AS4143-1 2025-12-16 09:00:17Z)</version>
	public class TdbFacetValue {
        private string facetValue;
        private long recordCount;
        private long baselineCount;
        /// <summary>
        /// Only the constructors that take a baseline count set this, so a baseline of 0 can mean
        /// either "none" or a real zero; callers must check IsBaselineValid.
        /// </summary>
        private bool hasBaseline = false;

        internal TdbFacetValue(string facetValue, int recs) {
            this.facetValue = facetValue;
            this.recordCount = recs;
            this.baselineCount = 0;
        }

        internal TdbFacetValue(string facetValue, int recs, int baselineRecs) {
            this.facetValue = facetValue;
            this.recordCount = recs;
            this.baselineCount = baselineRecs;
            hasBaseline = true;
        }

        internal TdbFacetValue(string facetValue, long recs) {
            this.facetValue = facetValue;
            this.recordCount = recs;
            this.baselineCount = 0;
        }

        internal TdbFacetValue(string facetValue, long recs, long baselineRecs) {
            this.facetValue = facetValue;
            this.recordCount = recs;
            this.baselineCount = baselineRecs;
            hasBaseline = true;
        }

		///	<summary>
		///	This method returns the number of records with this facet value. <br/>
		///	If the number of records in the set for this facet value exceeds the maximum integer value this
		///	method will return Int32.MaxValue, but LongRecordCount can always
		///	be used to see the exact count.
        /// </summary>
		public int RecordCount {
            get {
                // Counts above Int32.MaxValue are clamped rather than truncated, e.g. 3000000000
                // records read as 2147483647 here and exactly through LongRecordCount.
                if (recordCount > Int32.MaxValue) {
                    return Int32.MaxValue;
                } else {
                    return (int) recordCount;
                }
            }
        }

		///	<summary>
		///	This method returns the number of records with this facet value in the BASELINE SET. <br/>
		///	If the number of records in the BASELINE SET for this facet value exceeds MAX_INT this
		///	method will return MAX_INT, but LongBaselineCount can always
		///	be used to see the exact count.
        /// </summary>
        public int BaselineCount {
            get {
                // Clamped the same way as RecordCount; without a baseline this is 0.
                if (baselineCount > Int32.MaxValue) {
                    return Int32.MaxValue;
                } else {
                    return (int) baselineCount;
                }
            }
        }

		///	<summary>
		///	@return the long count of the number of records with this facet value <br/>
		///	@see getRecordCount
        /// </summary>
        public long LongRecordCount {
            get {
                return recordCount;
            }
        }

        ///	<summary>
        ///	@return the long baseline count for the number of records with this facet value in the BASELINE SET.
        ///	@see getBaselineCount
        /// </summary>
        public long LongBaselineCount {
            get {
                return baselineCount;
            }
        }

		///	<summary>
		///	Indicates if this facet value has a valid baseline value in the BaselineCount property.
        /// </summary>
        public Boolean IsBaselineValid {
            get {
                return hasBaseline;
            }
        }

		///	<summary>
		///	Returns the actual facet value held by this object
        /// </summary>
        public override String ToString() {
            return facetValue;
        }
    }
}
