using System;
using System.Collections.Generic;
using System.Xml;
using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Utils;
using TelraNo.Trip.Obsaria.Ccl;

namespace TelraNo.Trip.Obsaria.Data
{
    /// <summary>
    /// Class representing a search set. may be a collection representing a search session
    /// occurring within the session-server context. each record is retrieved by using 
    /// indexed access operation.
    /// </summary>
    public class TdbSearchSet : TdbSessionObject, System.Collections.Generic.IEnumerable<TdbRecord>,
        TelraNo.Trip.Obsaria.Utils.DOMSink
    {
        /// <summary>
        /// private inner class implementing the IEnumerator interface of the
        /// System.Collection namespace to create a search set record enumerator.
        /// </summary>
        class TdbRecordEnumerator : System.Collections.Generic.IEnumerator<TdbRecord>
        {
            /// <summary>
            /// Walks positions 0 to RecordCount-1 through the search set's indexer, so each step
            /// may fetch a block from the server. The position starts at -1, which means before the
            /// first record, as IEnumerator requires.
            /// </summary>
            TdbSearchSet m_sset;
            long m_nIndex;

            internal TdbRecordEnumerator(TdbSearchSet ss)
            {
                m_sset = ss;
                m_nIndex = -1;
            }

            public TdbRecord Current
            {
                get
                {
                    if (m_nIndex < 0 || m_nIndex >= m_sset.LongRecordCount)
                    {
                        throw new InvalidOperationException(
                            string.Format("Enumerator is positioned at index {0} which is out of bounds.", m_nIndex)
                        );
                    }
                    return m_sset[m_nIndex];
                }
            }

            public void Dispose()
            {
                return;
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    if (m_nIndex < 0 || m_nIndex >= m_sset.RecordCount)
                    {
                        throw new InvalidOperationException(
                            string.Format("Enumerator is positioned at index {0} which is out of bounds.", m_nIndex)
                        );
                    }
                    return m_sset[m_nIndex];
                }
            }

            /// <summary>
            /// The bound is the int-clamped RecordCount, so enumeration stops at int.MaxValue
            /// positions even when LongRecordCount is larger.
            /// </summary>
            public bool
            MoveNext()
            {
                if ((m_nIndex + 1) < m_sset.RecordCount)
                {
                    m_nIndex++;
                    return true;
                }
                return false;
            }

            public void
            Reset()
            {
                m_nIndex = -1;
            }
        }

        /// <summary>
        /// Response sink for fragment-set requests. It keeps only the owning document of the last
        /// node it receives. Document stays null if the server sends no matching node.
        /// </summary>
        class FragmentSetSink : TdbMessageProvider, TelraNo.Trip.Obsaria.Utils.DOMSink
        {
            System.Xml.XmlDocument m_doc;
            internal FragmentSetSink(TdbSession session)
                : base(session, session.SessionType)
            {
                m_doc = null;
            }

            internal System.Xml.XmlDocument Document { get { return m_doc; } }

            public void
            sinkNode(System.Xml.XmlNode node, object arg)
            {
                m_doc = node.OwnerDocument;
            }
        }

        string m_strDatabase, m_strCommand;
        int m_nSearchSet;
        long m_nRecordCount, m_nHitCount;
        string m_strDidYouMean;
        string m_strSortKeys = "";
        bool m_autoTemplate;
        bool m_defaultTemplate;
        bool m_bReversed;
        bool m_bRanked;
        TdbSortMergeType m_sortmerge;
        bool m_bIsXml, m_bIsGraph, m_bIsConnector;
        TdbSearch m_search;
        TdbRecord m_retrievalTemplate;
        TdbRecordSet m_rs;
        int m_nBlockSize = 10;
        int m_nMaxBlocks = 10;
        /// <summary>
        /// Record blocks are keyed by 1-based block number, with m_lru holding those numbers most
        /// recent first. The two collections always contain the same block numbers, and both are
        /// created lazily on first indexed access.
        /// </summary>
        System.Collections.Generic.Dictionary<long, System.Collections.Generic.List<TdbRecord>> m_cache;
        System.Collections.Generic.LinkedList<long> m_lru;

        /// <summary>
        /// Used by AddSearchSet, where the counts are placeholders until sinkNode fills them. With
        /// no template, a plain TdbRecord is created and marked as the default so that
        /// RetrievalTemplate can later swap it for a per-database template.
        /// </summary>
        internal TdbSearchSet(TdbSession session,
            TdbSearch search, int searchSet, long hitCount,
            long recordCount, string searchOrder, string didYouMean,
            TdbRecord template)
            :
            base(session, TdbInterfaceType.ANY)
        {
            m_nSearchSet = searchSet;
            m_nRecordCount = recordCount;
            m_nHitCount = hitCount;
            m_strCommand = searchOrder;
            m_strDatabase = "";
            m_strDidYouMean = didYouMean;
            m_retrievalTemplate = template;
            m_search = search;
            m_autoTemplate = false;
            if (null == m_retrievalTemplate)
            {
                // no template provided, create one
                m_retrievalTemplate = new TdbRecord(session);
                m_defaultTemplate = true;
            }
            else
            {
                m_defaultTemplate = false;
            }
        }

        /// <summary>
        /// Built from a history detail. When the search uses automatic templates and no template is
        /// passed, the template is left null and resolved lazily in RetrievalTemplate, because the
        /// database-specific template may need a server round trip.
        /// </summary>
        internal TdbSearchSet(TdbSession session, TdbSearch search, TdbHistoryDetail hd, string didYouMean, TdbRecord template)
            : base(session, TdbInterfaceType.ANY)
        {
            m_nSearchSet = hd.SearchId;
            m_nRecordCount = hd.LongRecordCount;
            m_nHitCount = hd.LongHitCount;
            m_strCommand = hd.ParsedCommand;
            m_strDatabase = hd.Database;
            m_strDidYouMean = didYouMean;
            m_retrievalTemplate = template;
            m_search = search;
            m_autoTemplate = (null!=search) ? search.AutomaticRetrievalTemplate : false;
            if (null == m_retrievalTemplate && !m_autoTemplate)
            {
                // no template provided, create one
                m_retrievalTemplate = new TdbRecord(session);
                m_defaultTemplate = true;
            }
            else
            {
                m_defaultTemplate = false;
            }
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Method which deletes the search set represented by this object from the server
        /// compartment.
        /// </summary>
        public void Delete()
        {
            m_search.DeleteSearchSet(m_nSearchSet);
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Read-only property which gets the server integer identification number 
        /// of this search set
        /// </summary>
        public int SearchId
        {
            get { return m_nSearchSet; }
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Read-only property which gets the number of records in
        /// the search set.
        /// </summary>
        public int RecordCount
        {
            get
            {
                // Clamped to int.MaxValue for callers of the int API. LongRecordCount gives the
                // exact value.
                if (m_nRecordCount > int.MaxValue)
                {
                    return int.MaxValue;
                }
                return (int)m_nRecordCount;
            }
        }

        /// <summary>
        /// Read-only property which gets the total number of records in
        /// the search set.
        /// </summary>
        public long LongRecordCount
        {
            get { return m_nRecordCount; }
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Read-only property which gets the number of search hits as an integer.
        /// </summary>
        public int HitCount
        {
            get
            {
                if (m_nHitCount > int.MaxValue)
                {
                    return int.MaxValue;
                }
                return (int)m_nHitCount;
            }
        }

        public long LongHitCount
        {
            get { return m_nHitCount; }
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Read-only property which gets the database (e.g., LIBY) that
        /// the database was seected when the search operation was performed.
        /// </summary>
        public string Database
        {
            get { return m_strDatabase; }
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Read-only property which gets the parsed command (e.g., <c>FIND AU Smith</c>)
        /// that resulted in the search set.
        /// </summary>
        public string ParsedCommand
        {
            get { return m_strCommand; }
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Read-only property which gets the spelling suggestion (e.g., suggestion for a possible
        /// search strategy alternative) if any was provided when the search 
        /// operation was performed.
        /// </summary>
        public string DidYouMean
        {
            get { return m_strDidYouMean; }
        }

        /// <summary>
        /// method used to retrieve a document result set containing a selected <c>xpath</c> expression
        /// </summary>
        /// <param name="xpathExpression">an xpath expression to be applied to each search hit.</param>
        /// <param name="from">ordinal number in search set (histoy set) to start with.</param>
        /// <param name="to">ordinal number in search set (history set) to stop with.</param>
        /// <param name="hitMarkup">boolean to indicate whether search hit markup should be provided when results returned.</param>
        public XmlDocument
        AsFragmentSet(string xpathExpression, int from, int to, bool hitMarkup)
        {
            // The server returns the fragments matching xpathExpression for records FROM through
            // TO of this set, optionally with hit markup. The reply is captured by
            // FragmentSetSink, and the returned document is null if no FRAGMENTSET node arrives.
            XmlDocument req = DOMUtils.createRequest(Session, "XML_FRAGMENT_SET_REQ");
            XmlElement reqElem = req.DocumentElement;
            XmlElement fragSpec = req.CreateElement("FRAGMENT_SPEC");
            fragSpec.SetAttribute("SEARCH_SET", SearchId.ToString());
            fragSpec.SetAttribute("FROM", from.ToString());
            fragSpec.SetAttribute("TO", to.ToString());
            DOMUtils.setBooleanAttr(fragSpec, "HITS", hitMarkup);
            fragSpec.AppendChild(req.CreateTextNode(xpathExpression));
            reqElem.AppendChild(fragSpec);
            FragmentSetSink sink = new FragmentSetSink(Session);
            xmlTransaction(req, "FRAGMENTSET", sink, sink);
            return sink.Document;
        }

        //------------------------------------------------------------------
        //------------------------------------------------------------------
        /// <summary>
        /// Read/write property (getter-setter method) that sets/gets the number of record blocks
        /// to be cached in the session client. Defaults to 10 blocks, minimum number is 1.
        /// </summary>
        public int
        CacheSize
        {
            get { return m_nMaxBlocks; }
            set
            {
                // At least one block must fit; the eviction in the indexer assumes room for the
                // block just added. Lowering the size does not trim the cache immediately;
                // trimming happens one block per later fetch.
                if (value < 1)
                {
                    throw new TdbException(TdbError.INVALID_ARGUMENT,
                        string.Format("Attempted to assign {0} to the CacheSize property, which requires a positive integer.", value)
                    );
                }
                m_nMaxBlocks = value;
            }
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Method which empties the record cache. Body record information is no longer
        /// stored in RAM, which may be important if the number of blocks is too large
        /// for client RAM.
        /// </summary>
        public void
        ClearCache()
        {
            if (null != m_cache)
            {
                m_cache.Clear();
            }
            if (null != m_lru)
            {
                m_lru.Clear();
            }
        }

        /// <summary>
        /// Read/write property (a.k.a. setter-getter method) that sets/gets a <c>TdbRecord</c> object
        /// that acts as a specification of units to be retrieved. Using this property allows
        /// client to control which units of any body record are to be retrieved from the
        /// server. The offset-all and tag-all properties of the <c>TdbRecord</c> object instance
        /// used as the retrieval template are used to decide whether to retrieve all data
        /// associated with the record. If no retrieval template is provided
        /// by the session object user, it is created automatically.
        /// </summary>
        public TdbRecord
        RetrievalTemplate
        {
            get
            {
                // A default template on a graph set with a known database is replaced once by the
                // search's per-database auto template, and m_defaultTemplate is then cleared so
                // this happens only the first time.
                if (m_defaultTemplate && m_bIsGraph && m_strDatabase.Length > 0)
                {
                    m_retrievalTemplate = m_search.GetAutoTemplate(m_strDatabase);
                    m_defaultTemplate = false;
                }
                else if (null == m_retrievalTemplate && null != m_search)
                {
                    // Reached only for sets built with automatic templates and no explicit
                    // template. If m_search is null, null is returned.
                    m_retrievalTemplate = (m_autoTemplate) ? m_search.GetAutoTemplate(m_strDatabase) : new TdbRecord(m_search.Session);
                }
                return m_retrievalTemplate;
            }
            set
            {
                m_retrievalTemplate = value;
                m_defaultTemplate = false;
            }
        }

        /// <summary>
        /// Getter-setter method for string attribute whose value is a string representing the
        /// sort keys to be used (e.g., "+PY -TI"), used when retrieving this search set object.
        /// </summary>
        public string
        SortKeys
        {
            set { m_strSortKeys = value; }
            get { return m_strSortKeys; }
        }

        /// <summary>
        /// Getter-setter method for bool attribute which, when true, indicates retrieval
        /// is to be reversed (newest search hits first). This is a convenience method allowing
        /// less work when comparing "change since last visit" results with reversed retrieval,
        /// since you can set this to true and then iterate to the head of the data retrieved
        /// since the last transaction.
        /// </summary>
        public bool
        RetrieveReversed
        {
            get { return m_bReversed; }
            set { m_bReversed = value; }
        }

        /// <summary>
        /// Getter-setter method for a bool attribute, which, if true retrieval will
        /// result in hits sorted in descending retrieval score order. NOTE: not all search
        /// engines support this feature!
        /// </summary>
        public bool
        SortRanked
        {
            get { return m_bRanked; }
            set { m_bRanked = value; }
        }

        /// <summary>
        /// Getter-setter method for an enum attribute that when set indicates you wish to 
        /// perform (on retrieval) editing and validity checks (defaults to no merging).
        /// Valid values are are: NONE, EDIT, FLOAT, NUMERIC, and DATE
        /// </summary>
        public TdbSortMergeType
        SortMerge
        {
            get { return m_sortmerge; }
            set { m_sortmerge = value; }
        }

        //------------------------------------------------------------------
        //------------------------------------------------------------------
        /// <summary>
        /// Indexer operator method allowing indexed access to records in a search set.
        /// User supplies an integer ordinal number (starting from zero) representing the
        /// position within a search set of a particular record, and the indexer will lazily
        /// retrieve and construct if neccessary a record containing record body data
        /// for the record at that position.
        /// This method is the best way to retrieve records in many simple-minded, unsorted applications.
        /// </summary>
        /// <param name="index">integer representing the zero-based ordinal position within the
        /// search set of the record sought.
        /// </param>
        public TdbRecord
        this[int index]
        {
            get { return this[(long)index]; }
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Indexer operator method allowing indexed access to records in a search set.
        /// User supplies an integer ordinal number (starting from zero) representing the
        /// position within a search set of a particular record, and the indexer will lazily
        /// retrieve and construct if neccessary a record containing record body data
        /// for the record at that position.
        /// This method is the best way to retrieve records in many simple-minded, unsorted applications.
        /// </summary>
        /// <param name="index">integer representing the zero-based ordinal position within the
        /// search set of the record sought.
        /// </param>
        public TdbRecord
        this[long index]
        {
            get
            {
                if (null == m_cache)
                {
                    m_cache = new System.Collections.Generic.Dictionary<long, System.Collections.Generic.List<TdbRecord>>();
                }
                if (null == m_lru)
                {
                    m_lru = new System.Collections.Generic.LinkedList<long>();
                }
                // Blocks are 1-based and hold m_nBlockSize records. With a block size of 10, index
                // 23 gives block 3, position 3 within it, and server range 21 to 30, because the
                // server range is 1-based.
                long block = IndexToBlock(index);
                long blockIndex = index - (block * m_nBlockSize) + m_nBlockSize;
                System.Collections.Generic.List<TdbRecord> records;
                if (!m_cache.ContainsKey(block))
                {
                    if (null == m_rs)
                    {
                        // first time, no object yet exists
                        m_rs = new TdbRecordSet(Session);
                        m_rs.Cancelable = Cancelable;
                    }
                    else
                    {
                        // A single TdbRecordSet is reused for every block fetch. It is cleared and
                        // fully reconfigured each time, so changes to sort keys, order or template
                        // apply to blocks fetched afterwards. Blocks already cached keep their old
                        // contents until ClearCache is called.
                        m_rs.Clear();
                    }
                    m_rs.SetRange((1 + (block * m_nBlockSize)) - m_nBlockSize, (block * m_nBlockSize));
                    m_rs.SearchSet = m_nSearchSet;
                    m_rs.RetrievalTemplate = RetrievalTemplate;
                    m_rs.SortKeys = m_strSortKeys;
                    m_rs.RetrieveReversed = m_bReversed;
                    m_rs.SortRanked = m_bRanked;
                    m_rs.SortMerge = m_sortmerge;
                    m_rs.Get();
                    records = new System.Collections.Generic.List<TdbRecord>();
                    foreach (TdbRecord rec in m_rs.Records)
                    {
                        records.Add(rec);
                    }
                    // A short last block is padded with empty records up to the set's end. For
                    // example, with 25 records and index 23, start is 20 and stop is 24, so the
                    // block holds 5 entries. This keeps the position within the block valid for
                    // every index below the record count.
                    if (records.Count < m_nBlockSize)
                    {
                        // kludge to get item iterator to function properly if the result set size is less than
                        // the block size ...
                        long start = (block - 1) * m_nBlockSize;
                        long stop = block * m_nBlockSize;
                        if (stop >= m_nRecordCount)
                        {
                            stop = m_nRecordCount - 1;
                        }
                        long fillRecords = stop - start + 1;
                        while (records.Count < fillRecords)
                        {
                            // store empty records ...
                            records.Add(new TdbRecord(Session, true));
                        }
                    }

                    // The new block becomes the most recent entry. When the cache then exceeds
                    // CacheSize, the least recent block is evicted from both collections. Because
                    // CacheSize is at least 1, the block just added is never the one evicted.
                    m_cache.Add(block, records);

                    m_lru.AddFirst(block);

                    if (m_cache.Count > m_nMaxBlocks)
                    {
                        // trim data that has been least recently used
                        m_cache.Remove(m_lru.Last.Value);
                        m_lru.RemoveLast();
                    }
                }
                else
                {
                    // A cache hit moves the block to the front of the LRU list. LinkedList.Remove
                    // here is a linear search over at most CacheSize entries.
                    m_lru.Remove(block);
                    m_lru.AddFirst(block);
                    records = m_cache[block];
                }
                return records[(int)blockIndex];
            }
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Getter-setter method for TdbSearchSet cancelable flag.
        /// </summary>
        public override bool
        Cancelable
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            get
            {
                return base.Cancelable;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                // The flag is forwarded to the shared record set if it exists. A record set
                // created later copies the flag when it is created in the indexer.
                base.Cancelable = value;
                if (null != m_rs)
                {
                    m_rs.Cancelable = value;
                }
            }
        }

        /// <summary>
        /// Cancel the search set retrieval operation and, if possible, session-server communication. Used by a thread
        /// other than the one executing the search set retrieval operation 
        /// to cancel the search operation and session-server communications. Session IO
        /// cancellation is a best-effort operation.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public override void
        Cancel()
        {
            base.Cancel();
            if (null != m_rs)
            {
                m_rs.Cancel();
            }
        }

        int
        IndexToBlock(int index)
        {
            // Maps a zero-based index to a 1-based block number. With a block size of 10, indexes
            // 0 to 9 give block 1 and index 10 gives block 2.
            return
            1 + ((index - (index % m_nBlockSize)) / m_nBlockSize);
        }

        long
        IndexToBlock(long index)
        {
            return
            1 + ((index - (index % m_nBlockSize)) / m_nBlockSize);
        }

        /// <summary>
        /// Get a TdbRecord enumerator for the search set. Allows you to iterate
        /// through the search set by using <c>foreach</c>.
        /// </summary>
        /// <returns>TdbRecord enumerator covering this search set.
        /// </returns>
        public System.Collections.IEnumerator
        GetEnumerator()
        {
            return new TdbRecordEnumerator(this);
        }

        System.Collections.Generic.IEnumerator<TdbRecord>
        System.Collections.Generic.IEnumerable<TdbRecord>.GetEnumerator()
        {
            return new TdbRecordEnumerator(this);
        }

        /// <summary>
        /// Interface method from the DOMSink interface in the DOMUtils class for decoding
        /// search history detail from XML-based history detail record (via XmlTransaction).
        /// </summary>
        /// <param name="node">XmlNode in which the XML originated</param>
        /// <param name="arg">User argument ...</param>
        public void
        sinkNode(System.Xml.XmlNode node, object arg)
        {
            // Only DETAIL nodes are applied; other nodes are ignored. Missing numeric attributes
            // become 0, and the command text is taken only when the first child is a text node.
            // The GRAPH flag set here decides whether RetrievalTemplate switches to a graph
            // template.
            if (node.Name.Equals("DETAIL"))
            {
                m_nSearchSet = DOMUtils.getIntegerAttr(node, "SEARCH", 0);
                m_nRecordCount = DOMUtils.getIntegerAttr(node, "RECS", 0);
                m_nHitCount = DOMUtils.getIntegerAttr(node, "HITS", 0);
                m_strDatabase = DOMUtils.getStringAttr(node, "BASE") ?? "";
                XmlNode textNode = node.FirstChild;
                if (null != textNode && textNode.NodeType==XmlNodeType.Text)
                {
                    m_strCommand = textNode.Value;
                }
                m_bIsXml = DOMUtils.getBooleanAttr(node, "XML", false);
                m_bIsGraph = DOMUtils.getBooleanAttr(node, "GRAPH", false);
                m_bIsConnector = DOMUtils.getBooleanAttr(node, "CONNECTOR", false);
            }
        }
    }
}
