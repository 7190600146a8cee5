using System;
using System.Collections.Generic;
using System.Xml;
using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Data {
    /// <summary>
    /// TRIP record set class. 
    /// <para>
    /// The retrieval part of the <strong>TRIP</strong> protocol uses two classes.  The <code>RecordSet</code>
    /// is provides all the control and query parameters necessary to perform a search, and where
    /// appropriate to retrieve results.  
    /// A result consists of a number of related records - instances of the class <c>TdbRecord</c>.
    /// </para>
    /// <strong>TRIP</strong> provides structural support for a collection of records,
    /// with at least one named record part.  In this library we depart slightly from the
    /// orthodox architecture, by placing some data about the structure of the collection (the
    /// record definition) in the <c>TdbRecord</c> rather than the <c>TdbRecordSet</c> instance.
    /// This allows for a number of instances handling quite disparate
    /// collections, and also makes for a simpler iterator.
    /// </summary>
    /// 
    /// <seealso cref="TdbRecordSet"/>
    ///
    [CLSCompliant(true)]
    public class TdbRecordSet : TdbMessageProvider, DOMSink {
        /// <summary>
        /// Content created in response to a FETCH.  Indexed by offset.
        /// </summary>
        private List<TdbRecord> m_records;
        /// <summary>
        /// When set, each RECORD in a FETCH reply is built from this template: XML or graph records
        /// are chosen by its type, and it supplies the name, part and number fields.
        /// </summary>
        private TdbRecord m_template;

        // Subsets may be specified in more than one way.   An empty set will have no records
        // here.  
        //
        private String m_query;
        private String m_database;
        private String m_thesaurus;
        private String m_name;
        private String m_sort;
        private bool m_ccl;
        private bool m_sql;
        private bool m_xpath;
        private bool m_rank;
        private bool m_reversed;

        /// <summary>
        /// -1 means unset for m_from, m_to and m_id; createFetchDomain then writes no FROM, TO or
        /// ID attribute. Only values above zero are sent.
        /// </summary>
        private long m_from;
        private long m_to;
        private long m_id;

        private int m_sortmax;
        private int m_mapmax;

        // The following dynamically indicate the number of hits and records in the
        // subset after a FETCH or DELETE.   Contrast with the USR_Clust_NumberOfHits etc
        // fields which indicate the count from the last search.
        //
        private long m_hits;
        /// <summary>
        /// -1 until a SUMMARY element arrives; Clear and Reset put it back to -1, so the int
        /// getters return -1 before any reply.
        /// </summary>
        private long m_recs;
        /// <summary>
        /// -1 means no search set. createFetchDomain sends SEARCH for any value of zero or above,
        /// but sinkNode tags records with it only when it is above zero.
        /// </summary>
        private int m_srch;
        private String m_dym;

        private TdbSortMergeType m_sortmerge;

        /// <summary>
        /// The default constructor for the recordset class. 
        /// </summary>
        ///
        /// <param name="session">
        /// A TdbSession instance belonging to the same session in which the record set is to
        /// operate.
        /// </param>
        ///
        public TdbRecordSet(TdbSession session) : base(session, TdbInterfaceType.ANY) {
            Reset();
        }

        /// <summary>
        /// Get or set the query string.
        /// </summary>
        ///
        /// <remarks>
        /// The interpretation of the value depends on the setting of the <c>QueryIsCCL</c>,
        /// <c>QueryIsSQL</c>, or <c>QueryIsXPath</c>
        /// property.
        /// </remarks>
        ///
        /// <exception cref="TdbException">
        /// In set: if a non-empty value is given and a <c>Name</c> has been assigned.
        /// </exception>
        ///
        public String Query {
        get { return m_query; }
            set {
                // Name and Query are mutually exclusive; the Name setter has the mirror check.
                // Clearing either one with null or "" is always allowed.
                if (m_name.Length>0 && value != null && value.Length>0) {
                    throw new TdbException(TdbError.INVALID_ARGUMENT);
                }
                m_query = (value == null) ? "" : value;
            }
        }

        /// <summary>
        /// Get or set the <c>CCL</c> property.
        /// </summary>
        ///
        /// <remarks>
        /// If this property is <c>true</c> the assigned query is parsed and validated
        /// as <c>CCL</c>.   This has no effect on an empty query.
        /// </remarks>
        ///
        /// <seealso cref="QueryIsSQL"/>
        /// <seealso cref="QueryIsXPath"/>
        /// <seealso cref="Query"/>
        ///
        public bool QueryIsCCL {
            get { return m_ccl; }
            // The three dialect flags act as one choice. Setting QueryIsCCL to false selects SQL,
            // and setting QueryIsXPath to false falls back to CCL.
            set { m_ccl = value; m_sql = !m_ccl; m_xpath = false; }
        }

        /// <summary>
        /// Get or set the <c>SQL</c> property.
        /// </summary>
        ///
        /// <remarks>
        /// If this property is <c>true</c> the assigned query is parsed and validated
        /// as <c>SQL</c>.   This has no effect on an empty query.
        /// </remarks>
        ///
        /// <seealso cref="QueryIsCCL"/>
        /// <seealso cref="QueryIsXPath"/>
        /// <seealso cref="Query"/>
        ///
        public bool QueryIsSQL {
            get { return m_sql; }
            set { m_sql = value; m_ccl = !m_sql; m_xpath = false; }
        }


        /// <summary>
        /// Get or set the <c>XPATH</c> property.
        /// </summary>
        ///
        /// <remarks>
        /// If this property is <c>true</c> the assigned query is parsed and validated
        /// as <c>XPATH</c>.   This has no effect on an empty query.
        /// </remarks>
        ///
        /// <seealso cref="QueryIsCCL"/>
        /// <seealso cref="QueryIsSQL"/>
        /// <seealso cref="Query"/>
        ///
        public bool QueryIsXPath {
            get { return m_xpath; }
            set { m_xpath = value; m_ccl = !m_xpath; m_sql = false; }
        }

        /// <summary>
        /// Get the number of matched records.
        /// </summary>
        ///
        /// <remarks>
        /// This is an INTEGER value.  There is also a method to get the value as a LONG.
        /// <c>QueryRecords</c> can be used in situations such as searching MARC databases,
        /// where the ordinal independent record count exceeds the maximum value (2<sup>31</sup>-1) of an
        /// INTEGER variable.   This value is available after <c>FETCH</c> or <c>INSERT</c> but not after
        /// <c>SEARCH</c>.
        /// If the true record count exceeds this value, <c>QueryRecords</c>
        /// will be set to the
        /// maximum integer value, <c>int.MaxValue</c> of the language
        /// (2<sup>31</sup>-1 in Java, C++, and <c>C#</c>).
        /// </remarks>
        ///
        /// <seealso cref="AffectedRecords"/>
        /// <seealso cref="LongRecordCount"/>
        ///
        public int QueryRecords {
            get { 
                // Clamps instead of overflowing: an m_recs of 3,000,000,000 reads as
                // 2,147,483,647. The -1 "no count" value passes through unchanged.
                return (m_recs <= (long)Int32.MaxValue) ? (int)m_recs : Int32.MaxValue; 
            }
        }

        /// <summary>
        /// Get the number of matched records after a successful DELETE operation.
        /// </summary>
        ///
        /// <remarks>
        /// This is an INTEGER value but serves the same purpose as <c>QueryRecords</c>.
        /// </remarks>
        ///
        /// <seealso cref="QueryRecords"/>
        ///
        public int AffectedRecords {
            get { return (m_recs <= (long)Int32.MaxValue) ? (int)m_recs : Int32.MaxValue; }
        }

        /// <summary>
        /// Get the number of matched records as a LONG.
        /// </summary>
        ///
        /// <remarks>
        /// This value is available after <c>FETCH</c> or <c>INSERT</c> but not after
        /// <c>SEARCH</c>.
        /// </remarks>
        ///
        /// <seealso cref="QueryRecords"/>
        ///
       public long LongRecordCount {
            get { return m_recs; }
        }

        /// <summary>
        /// Get the number of matched hits.
        /// </summary>
        ///
        /// <remarks>
        /// Available after SEARCH, FETCH or INSERT, and returns QueryRecords if the result is
        /// not phrase oriented.
        /// This is an INTEGER value, and if the true hit count exceeds this maximum value, <c>QueryHits</c>
        /// will be set to the
        /// maximum integer value, <c>int.MaxValue</c> of the language
        /// (2<sup>31</sup>-1 in Java, C++, and C#).        
        /// </remarks>
        ///
        /// <seealso cref="QueryRecords"/>
        /// <seealso cref="LongHitCount"/>
        ///
        public int QueryHits {
            get { return (m_hits <= (long)Int32.MaxValue) ? (int)m_hits : Int32.MaxValue; }
        }

        /// <summary>
        /// Get the number of matched hits, using LONG.   This returns the same as QueryRecords for
        /// non-phrase oriented queries.
        /// </summary>
        ///
        /// <seealso cref="LongRecordCount"/>
        /// <seealso cref="QueryHits"/>
        public long LongHitCount {
            get { return m_hits; }
        }

        /// <summary>
        /// Get the <c>did you mean</c> string.
        /// </summary>
        ///
        /// <remarks>
        /// This is a space separated list of indexing terms that are similar to terms used in the
        /// query.
        /// </remarks>
        public String DidYouMean {
            get { return m_dym; }
        }

        /// <summary>
        /// Get or set the <c>Database</c> for searches and record insertion.
        /// </summary>
        ///
        /// <remarks>
        /// A <c>null</c> value is stored as an empty string.
        /// </remarks>
        ///
        public String Database {
            get { return m_database; }
            set {
                m_database = (value==null) ? "" : value;
            }
        }

        /// <summary>
        /// Get or set the <c>Thesaurus</c> for searches.
        /// </summary>
        ///
        /// <remarks>
        /// If this value is set to a non-empty string, and <c>QueryIsCCL</c> is <c>true</c>,
        /// the thesaurus with the
        /// supplied name, if it exists, or otherwise the default, is referenced.
        /// </remarks>
        ///
        public String Thesaurus {
            get { return m_thesaurus; }
            set {
                m_thesaurus = (value == null) ? "" : value;
            }
        }

        /// <summary>
        /// Get or set the search set restriction.
        /// </summary>
        ///
        /// <remarks>
        /// Retrieval can only be performed for records in a search hit set.
        /// </remarks>
        public int SearchSet {
            get { return m_srch; }
            set { m_srch = value; }
        }

        /// <summary>
        /// Get or set the ordinal value of the first record in the subset.
        /// </summary>
        ///
        /// <remarks>
        /// If left at its default
        /// value (unspecified), it depends on other properties.
        /// Setting it clears <c>Name</c> and <c>Id</c>.
        /// </remarks>
        ///
        /// <seealso cref="To"/>
        /// <seealso cref="Name"/>
        /// <seealso cref="Id"/>
        /// 
        public int From {
            get { 
                return (m_from <= (long)Int32.MaxValue) ? (int)m_from : Int32.MaxValue; 
            }
            // From, To and Id address a subset in competing ways, so setting one range end drops
            // the single Id and the Name.
            set { m_from = value; m_id = -1L; m_name = ""; }
        }

        /// <summary>
        /// Get or set the ordinal value of the last record in the subset.
        /// </summary>
        ///
        /// <remarks>
        /// The
        /// special value Int32.MaxValue can be given to specify the remaining records
        /// in the subset.   If left at
        /// its default (unspecified), it depends on other settings.
        /// Setting it clears <c>Name</c> and <c>Id</c>.
        /// </remarks>
        ///
        /// <seealso cref="From"/>
        /// <seealso cref="Name"/>
        /// <seealso cref="Id"/>
        ///
        public int To {
        get { 
                return (m_to <= (long)Int32.MaxValue) ? (int)m_to : Int32.MaxValue; 
            }
            set { m_to = value; m_id = -1L; m_name = ""; }
        }

        /// <summary>
        /// Get or set a single ordinal value.  
        /// </summary>
        ///
        /// <remarks>
        /// Setting it clears <c>From</c>, <c>To</c> and <c>Name</c>.
        /// The getter throws a <c>TdbException</c> if the value
        /// is higher than the maximum allowable integer value.
        /// </remarks>
        ///
        /// <exception cref="TdbException">
        /// In get: if the value is larger than the type can sustain.
        /// </exception>
        ///
        ///
        public int Id {
            get {
            // Only the upper bound is checked. The unset value -1 is returned as -1, not as an
            // error.
            if (m_id > (long)Int32.MaxValue) {
                    throw new TdbException(TdbError.INVALID_ARGUMENT,"Id value is too large");
                }
                return (int)m_id;
            }
            // Clears the range ends, which createFetchDomain would ignore anyway once m_id is
            // above zero; this keeps GetRange consistent.
            set { m_id = value; m_from = -1L; m_to = -1L; m_name = ""; }
        }

        /// <summary>
        /// Set both the <c>From</c> and <c>To</c> properties at the same time.
        /// </summary>
        ///
        /// <seealso cref="TdbRecordSet.From"/>
        /// <seealso cref="TdbRecordSet.To"/>
        ///
        public void SetRange(long from,long to) {
            m_from = from;
            // An inverted range collapses to one record: SetRange(10, 5) stores From = To = 10.
            m_to = (to<from) ? from : to;
            m_id = -1L;
            m_name = "";
        }

        /// <summary>
        /// Get both the <c>From</c> and <c>To</c> properties at the same time.
        /// </summary>
        ///
        /// <seealso cref="TdbRecordSet.From"/>
        /// <seealso cref="TdbRecordSet.To"/>
        ///
        public void GetRange(out long from,out long to) {
            from = m_from;
            to = m_to;
        }

        /// <summary>
        /// Get or set a single name for the subset.  
        /// </summary>
        ///
        /// <remarks>
        /// Cannot be used together with <c>From</c>, 
        /// <c>To</c> or <c>Id</c>; setting it clears them.
        /// </remarks>
        ///
        /// <exception cref="TdbException">
        /// In set: if a non-empty value is given and a query is already defined.
        /// </exception>
        ///
        public String Name {
            get { return m_name; }
            set {
                // The query check happens before the assignment, so a rejected name leaves every
                // field unchanged.
                if (m_query.Length > 0 && value != null && value.Length > 0) {
                    throw new TdbException(TdbError.INVALID_ARGUMENT);
                }
                m_name = (value == null) ? "" : value;
                m_from = -1L;
                m_to = -1L;
                m_id = -1L;
            }
        }

        /// <summary>
        /// Get or set the sort key(s).
        /// </summary>
        ///
        /// <remarks>
        ///  The sort key may consist of any valid field path, INCLUDING a mapping rule if
        /// relevant. See the TRIP documentation
        /// for more detailed information about sort keys.
        /// </remarks>
        ///
        /// <seealso cref="SortRanked"/>
        ///
        public String SortKeys {
            get { return m_sort; }
            set {
                m_sort = (value==null) ? "" : value;
            }
        }

        /// <summary>
        /// Get or set the <c>Ranked</c> property.
        /// </summary>
        ///
        /// <remarks>
        /// The <c>Ranked</c> property may be <c>true</c> or <c>false</c>,  and indicates whether
        /// the order of results is by ranking.
        /// </remarks>
        ///
        /// <seealso cref="SortKeys"/>
        /// <seealso cref="SortMerge"/>
        ///
        public bool SortRanked {
            get { return m_rank; }
            set { m_rank = value; }
        }

        /// <summary>
        /// Get or set the sort merge type.
        /// </summary>
        ///
        /// <seealso cref="SortRanked"/>
        /// <seealso cref="SortKeys"/>
        ///
        public TdbSortMergeType SortMerge {
            get { return m_sortmerge; }
            set { m_sortmerge = value; }
        }

        /// <summary>
        /// Get or set the maximum number of words when sorting on multiple, merged paths.
        /// </summary>
        ///
        /// <seealso cref="SortKeys"/>
        ///
        public int SortMax {
            get { return m_sortmax; }
            set { m_sortmax = value; }
       }

        /// <summary>
        /// Get or set the maximum number of words for any field value that is mapped.
        /// </summary>
        ///
        /// <seealso cref="SortMax"/>
        ///
        public int MapMax {
            get { return m_mapmax; }
            set { m_mapmax = value; }
        }

        /// <summary>
        /// Get or set the (global) reversed retrieval state.
        /// </summary>
        ///
        /// <remarks>
        /// If parts are specified in a mixture of normal and reversed (!), the normal state will
        /// apply to those without explicit specification.
        /// </remarks>
        ///
        /// <seealso cref="From"/>
        /// <seealso cref="To"/>
        /// <seealso cref="Id"/>
        /// 
        public bool RetrieveReversed {
            get { return m_reversed; }
            set { m_reversed = value; }
        }

        /// <summary>
        /// Set a template for the retrieval of records.
        /// </summary>
        ///
        /// <remarks>
        /// This is used during the FETCH as the template for
        /// all records created on retrieval.
        /// </remarks>
        ///
        public TdbRecord RetrievalTemplate {
        set { m_template = value; }
        }

        /// <summary>
        /// Get the records created by a query or a record insertion.
        /// </summary>
        ///
        public IList<TdbRecord> Records {
            // The read-only view wraps the live list, so a later Get, Delete or Clear changes what
            // a caller already holds.
            get { return m_records.AsReadOnly(); }
        }

        /// <summary>
        /// Get the record at the corresponding ordinal position within the return set.
        /// </summary>
        ///
        /// <exception cref="TdbException">
        /// In get: for subscripts outside <code>[0..(result size - 1)]</code>.
        /// </exception>
        public TdbRecord this[int offset] {
            get {
                return RecordAt(offset);
                }
        }
        
        /// <summary>
        /// Reset the record set.
        /// </summary>
        /// 
        /// <remarks>
        /// Discards all query and result parameters, and releases the result set, if any.
        /// </remarks>
        ///
        public void Reset() {
            m_records = new List<TdbRecord>();
            m_template = null;
            m_query = "";
            m_database = "";
            m_thesaurus = "";
            m_name = "";
            m_sort = "";
            m_dym = "";
            m_ccl = true;
            m_sql = false;
            m_xpath = false;
            m_rank = false;
            m_reversed = false;
            m_from = -1L;
            m_to = -1L;
            m_id = -1L;
            m_sortmax = -1;
            m_mapmax = -1;
            m_hits = -1L;
            m_recs = -1L;
            m_srch = -1;
            m_sortmerge = TdbSortMergeType.Default;
        }

        /// <summary>
        /// Get the record at the corresponding ordinal position within the return set.
        /// </summary>
        ///
        /// <exception cref="TdbException">
        /// For offsets outside <c>[0..(size of result set)]</c>, or
        /// if the offset is equal to the size of the result set.
        /// </exception>
        ///
        public TdbRecord RecordAt(int offset) {
            // Offsets past the end raise -6, but an offset equal to Count raises -7. This
            // separates one-past-the-end from any other bad subscript.
            if (offset<0 || offset>m_records.Count) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            if (offset==m_records.Count) {
                throw new TdbException(TdbError.INDEX_OUT_OF_RANGE);
            }
            return m_records[offset];
        }

        /// <summary>
        /// Discards all subset information, retaining the current parameters.
        /// </summary>
        ///
        public void Clear() {
            m_records.Clear();
            m_hits = -1L;
            m_recs = -1L;
            m_dym = "";
        }

        /// <summary>
        /// This method performs a record FETCH operation, copying record 
        /// fields that have been marked for retrieval to the instances in <c>Records</c>
        /// The description of retrievable fields is given by <c>RetrievalTemplate</c>, which may
        /// have field names and mappings for instances of <c>TdbField</c>.
        /// <para>The FETCH syntax is restricted to addressing a single database, and
        /// will throw a session exception if no database is addressed, or if the
        /// subset resides in more than one database.</para>
        /// </summary>
        /// 
        /// <exception cref="TdbException">
        /// If the request is rejected or the connection fails.
        /// </exception>
        public void Get() {
            XmlDocument req = DOMUtils.createRequest(Session, FetchRequest);
            
            if (m_template!=null) {
                // The hook runs before the request is built so the template can prepare state that
                // createModel reads.
                m_template.OnBeforeGet();
            }

            XmlElement ele = req.DocumentElement;
            ele.AppendChild(createFetchDomain(req));
            ele.AppendChild(TdbRecord.createFormat(req,TdbDataFormat.RAW));
            if (m_template!=null) {
                ele.AppendChild(m_template.createModel(req,true));
                m_template.OnGet(req);
            }

            // Results are dropped only after the request is fully built. An exception while
            // building keeps the previous records and counts.
            Clear();

            // This object is both the error sink and the DOM sink, so records and the SUMMARY and
            // DYM values are written into this instance.
            xmlTransaction(req,FetchResponse,this,this);
        }

        /// <summary>
        /// This method does the same as <c>Get</c>, but returns the content as
        /// an XML <c>Document</c> in the required format.
        /// </summary>
        ///
        public XmlDocument Get(TdbDataFormat fmt) {
            XmlDocument req = DOMUtils.createRequest(Session, FetchRequest);

            XmlElement ele = req.DocumentElement;
            ele.AppendChild(createFetchDomain(req));
            ele.AppendChild(TdbRecord.createFormat(req,fmt));
            if (m_template != null) {
                ele.AppendChild(m_template.createModel(req,false));
            }

            Clear();

            // Only the owner document of the last node sunk is kept. If no node is sunk, the
            // method returns null.
            docSink sink = new docSink();
            xmlTransaction(req,FetchResponse,this,sink);
            return sink.m_doc;
        }

        /// <summary>
        /// The record set must be addressed by means of <c>Name</c>, <c>Id</c>, or <c>From</c>/<c>To</c> 
        /// before
        /// calling this method.   Each of them may address records from multiple databases.
        /// <para>
        /// The DELETE syntax allows more than one database to be addressed, and normally returns
        /// information about the number of records and hits deleted in each database containing
        /// target records.</para>
        /// </summary>
        /// 
        /// <exception cref="TdbException">
        /// If the session is not physical, the request is rejected or the connection fails.
        /// </exception>
        public void Delete() {
            // Delete, Update and Insert require a physical session; Get does not check the
            // interface type.
            Session.validate(TdbInterfaceType.PHYSICAL);

            XmlDocument req = DOMUtils.createRequest(Session,"DELETE_REQ");
            req.DocumentElement.AppendChild(createFetchDomain(req));
            xmlTransaction(req,"DELETE_RES",this,this);
        }

        /// <summary>
        /// This method updates all the matched records with the same set of new values.
        /// <para>Writable values are extracted with <c>GetWritableValues</c>.</para>   
        /// <para>ReadOnly and ConstantOnUpdate flags are validated on copying, and
        /// exceptions will be raised if the set of values can't be
        /// handled.</para>
        /// <para>Matching cases are when the field path and value pattern match
        /// (case insensitively) between the sets of values.   Thus one should
        /// normally set values with the same masking pattern, e.g. "NAME!=?*".
        /// Exact matches are V_SPECIFIED_PATTERN with a '*' non-wildcard value.
        /// </para>
        /// </summary>
        /// 
        /// <remarks>
        /// For a HAYSTACK(tm) database, any change in any value bearing field will
        /// cause the text of the record to be updated.
        /// </remarks>
        /// 
        /// <exception cref="TdbException">
        /// If the session is not physical, the request is rejected or the connection fails.
        /// </exception>
        public void Update(TdbRecord values) {
            Session.validate(TdbInterfaceType.PHYSICAL);

            XmlDocument req = DOMUtils.createRequest(Session,"UPDATE_REQ");
            
            XmlElement ele = req.DocumentElement;
            
            ele.AppendChild(createFetchDomain(req));

            try {
                // values must not be null; it is dereferenced here with no check.
                ele.AppendChild(values.makeUpdateValues(req));
                xmlTransaction(req,"UPDATE_RES",this,this);
            } finally {
                Session.UploadSink.Clear();
            }
        }

        /// <summary>
        /// This method inserts one or more records in a non-haystack database.   
        /// </summary>
        ///
        /// <remarks>
        /// A query may not be defined -the target database must be defined.
        /// <para>
        /// The object must have a class derived from
        /// <code>TdbRecord</code>, and have its record
        /// structure defined by <code>TdbGraphRecTemplate</code> or <code>TdbXmlRecTemplate</code>
        /// </para>
        /// </remarks>
        /// 
        /// <exception cref="TdbException">
        /// If no database is set or a query is defined, if the session is not physical,
        /// the request is rejected or the connection fails.
        /// </exception>
        ///
        public void Insert(ICollection<TdbRecord> records) {
            Session.validate(TdbInterfaceType.PHYSICAL);

            // Insert needs an explicit target database and no query, since the request carries
            // only a TARGET BASE and never a DOMAIN.
            if (m_database.Length == 0 || m_query.Length > 0) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }

            XmlDocument req = DOMUtils.createRequest(Session,"INSERT_REQ");
            XmlElement rt = req.DocumentElement;

            XmlElement tgt = req.CreateElement("TARGET");
            tgt.SetAttribute("BASE",m_database);
            rt.AppendChild(tgt);

            try {
            foreach (Object tdb in records) {
            // Elements that are not TdbRecord instances are skipped silently and do not raise an
            // error.
            if (!(tdb is TdbRecord)) {
                continue;
            }
                TdbRecord rec = (TdbRecord)tdb;
                rt.AppendChild(rec.makeInsertRecord(req));
            }
                xmlTransaction(req,"INSERT_RES",this,this);
            } finally {
                Session.UploadSink.Clear();
            }
        }

        /// <summary>
        /// Virtual so that subclasses can send and expect different element names on the same fetch
        /// path.
        /// </summary>
        internal virtual String FetchRequest {
            get { return "FETCH_REQ"; }
        }

        internal virtual String FetchResponse {
            get { return "FETCH_RES"; }
        }

        // Implementation of DOMSink
        public void sinkNode(XmlNode node,Object arg) {
            String typ = node.Name;

            if (typ.Equals("RECORD")) {
                XmlElement rec = (XmlElement)node;
                TdbRecord record = null;
                bool del = DOMUtils.getBooleanAttr(rec,"DELETED", false);

                if (m_template != null) {
                    if (m_template.IsXmlRecord) {
                        // Record class is picked from the template. With no template, or one that
                        // is neither XML nor graph, a plain TdbRecord is used.
                        record = new TdbXmlRecord(Session,m_template,del);
                    } else if (m_template.IsGraphRecord) {
                        record = new TdbGraphRecord(Session,del);
                    }
                }

                if (record == null) {
                    record = new TdbRecord(Session,del);
                }

                if (m_srch > 0) {
                    record.FromSearchSet = m_srch;
                }
                if (m_template != null) {
                    record.WriteableTemplate = m_template;
                }

                record.Database = rec.GetAttribute("BASE");
                // ID is required: Int32.Parse throws on a missing or non-numeric value. ORDINAL
                // below is optional.
                record.RecordId = Int32.Parse(rec.GetAttribute("ID"));
                record.SetTimeStamp(rec.GetAttribute("TSTAMP"));
                record.RecordName = rec.GetAttribute("NAME");
                record.WriteableRank = DOMUtils.getIntegerAttr(rec,"RANK", 0);
                record.WriteableRawRank = DOMUtils.getIntegerAttr(rec,"RAWRANK", 0);
                String ord = rec.GetAttribute("ORDINAL");
                if (ord != null && ord.Length > 0) {
                    record.Ordinal = Int32.Parse(ord);
                }

                // Child content is sunk before the template fields are copied, so those fields are
                // not yet set while the children are parsed.
                DOMUtils.sinkChildren(node,record,null);

                if (m_template != null) {
                    record.RecordNameField = m_template.ReadableRecordNameField;
                    record.PartNameField = m_template.ReadablePartNameField;
                    record.RecordNumberField = m_template.ReadableRecordNumberField;
                }

                m_records.Add(record);
                return;
            }

            if (typ.Equals("SUMMARY")) {
                XmlElement head = (XmlElement)node;
                // A SUMMARY element must carry both RECS and HITS. Int64.Parse throws if either is
                // absent.
                m_recs = Int64.Parse(head.GetAttribute("RECS"));
                m_hits = Int64.Parse(head.GetAttribute("HITS"));
                return;
            }

            if (typ.Equals("DYM")) {
                // Only the first child's value is kept. An empty DYM element leaves the previous
                // string in place.
                if (node.ChildNodes.Count>0 && node.FirstChild != null) {
                    m_dym = node.FirstChild.Value;
                }
                return;
            }
        }

        private XmlElement createFetchDomain(XmlDocument req) {
            XmlElement dom = req.CreateElement("DOMAIN");

            XmlElement q = null;
            if (m_query.Length>0) {
                q = req.CreateElement("QUERY");
                // m_ccl is checked first. Because the setters keep the flags exclusive, XPATH is
                // sent only when CCL is off and m_xpath is on.
                q.SetAttribute("DIALECT",m_ccl ? "CCL" : (m_xpath ? "XPATH" : "SQL"));
                q.AppendChild(req.CreateTextNode(m_query));
                if (m_thesaurus.Length>0) {
                    q.SetAttribute("THES",m_thesaurus);
                }
                dom.AppendChild(q);
            }
            
            // A RECORDS element is emitted only when some addressing is set. A bare query produces
            // a DOMAIN holding just QUERY.
            if (m_database.Length>0 || m_srch>=0 || m_from != -1L || m_to != -1L || m_id != -1L || m_name.Length>0) {

                // It's an error if one sets a db/query and a search-set, but we
                // don't bother to throw it.  No harm.
                //
                XmlElement el = req.CreateElement("RECORDS");
                if (m_srch>=0) {
                    DOMUtils.setIntegerAttr(el,"SEARCH",m_srch);
                }
                if (m_database.Length>0) {
                    el.SetAttribute("BASE",m_database);
                }
                // Priority is name, then id, then range. At most one addressing form is sent even
                // if several fields hold values.
                if (m_name.Length>0) {
                    el.SetAttribute("NAME",m_name);
                } else if (m_id>0L) {
                    DOMUtils.setIntegerAttr(el,"ID",m_id);
                } else {
                    if (m_from>0L) {
                        DOMUtils.setIntegerAttr(el,"FROM",m_from);
                    }
                    if (m_to>0L) {
                        DOMUtils.setIntegerAttr(el,"TO",m_to);
                    }
                }
                // REVERSED is always sent whenever a RECORDS element exists, including when it is
                // false.
                DOMUtils.setBooleanAttr(el,"REVERSED",m_reversed);
                dom.AppendChild(el);
            }
            
            if (m_rank || m_sort.Length>0) {
                XmlElement el = req.CreateElement("SORT");
                DOMUtils.setBooleanAttr(el,"RANK",m_rank);
                if (m_sort.Length>0) {
                    el.SetAttribute("KEY",m_sort);
                }
                // The Default merge type sends no MERGE attribute, leaving the choice to the
                // server.
                if (m_sortmerge == TdbSortMergeType.NoMerge) {
                    el.SetAttribute("MERGE","F");
                } else if (m_sortmerge == TdbSortMergeType.Merge) {
                    el.SetAttribute("MERGE","T");
                }
                dom.AppendChild(el);
            }

            // Only positive limits are sent. The reset value of -1, or 0, means no MAX element.
            if (m_sortmax>0) {
                XmlElement el = req.CreateElement("MAX");
                el.SetAttribute("TYPE","SORT");
                DOMUtils.setIntegerAttr(el,"VALUE",m_sortmax);
                dom.AppendChild(el);
            }
            if (m_mapmax>0) {
                XmlElement el = req.CreateElement("MAX");
                el.SetAttribute("TYPE","MAP");
                DOMUtils.setIntegerAttr(el,"VALUE",m_mapmax);
                dom.AppendChild(el);
            }

            return dom;
        }

        class docSink : DOMSink {
            public XmlDocument m_doc;
            public void sinkNode(XmlNode node,Object arg) {
                // Keeping only the owner document returns the whole reply to the caller, not just
                // the node passed in.
                m_doc = node.OwnerDocument;
            }
        }
    }
}
