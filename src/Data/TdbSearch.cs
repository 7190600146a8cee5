using System;
using System.Collections.Generic;
using System.Xml;

using TelraNo.Trip.Obsaria.Database;
using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Utils;
using TelraNo.Trip.Obsaria.Ccl;

namespace TelraNo.Trip.Obsaria.Data
{
    /// <summary>
    /// Class which provides search capabilities for the session object. A session may
    /// have one or more search objects
    /// </summary>
    public class TdbSearch : TdbMessageProvider, System.Collections.Generic.IEnumerable<TdbSearchSet>
    {
        System.Collections.Generic.List<TdbSearchSet> m_searchTrail;
        System.Collections.Generic.List<int> m_searchSetNumbers;
        TdbCclCommand m_cclCommand;
        TdbKernelWindow m_currentKernelWindow;
        TdbKernelWindow m_winHistory, m_winDisplay, m_winShow;
        TdbKernelWindow m_winSysInfo;
        bool m_bAutomaticTemplates = true;
        TdbTermList m_currentTermList;
        TdbTermTree m_currentTermTree;
        TdbCclCommandType m_currentCommandType;
        TdbRecord m_retrievalTemplate;
        bool m_bCustomTemplateUsed;
        System.Collections.Generic.Dictionary<string, TdbRecord> m_autoTemplates;
        System.Collections.Generic.Dictionary<string, TdbDatabaseDesign> m_dbdesigns;
        
        bool m_setsReplaced;
        int m_lastSetCount;

        /// <param name="session">SESSION OBJECT</param>
        public TdbSearch(TdbSession session)
            : base(session, TdbInterfaceType.ANY)
        {
            InitSelf();
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Read-only property which gets a <c>TdbSearchSet</c> object that was created by the
        /// most recent search command that was submitted. If none were created will return
        /// <c>null</c>
        /// </summary>
        public TdbSearchSet LastSearchSet
        {
            get
            {
                if (m_searchTrail.Count > 0)
                {
                    return m_searchTrail[m_searchTrail.Count - 1];
                }
                return null;
            }
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Read-only property which gets a read-only <c>IList</c> with all of the current 
        /// <c>TdbSearchSet</c>s that are in use
        /// </summary>
        public System.Collections.Generic.IList<TdbSearchSet> SearchSets
        {
            get
            {
                return m_searchTrail.AsReadOnly();
            }
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Read-only property which gets the number of <c>TdbSearchSet</c>s that are currently
        /// in use
        /// </summary>
        public int SearchSetCount
        {
            get
            {
                return m_searchTrail.Count;
            }
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Read-only property which gets an <c>IList</c> of currently used search set numbers
        /// </summary>
        public System.Collections.Generic.IList<int> SearchSetNumbers
        {
            get
            {
                return m_searchSetNumbers.AsReadOnly();
            }
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Indexer for the object collection. Allows addressing a particular object by using table ([])
        /// indexer notation, (e.g., <c>mySearchObject[0]</c>)
        /// </summary>
        /// <param name="index">
        /// Zero-based integer index addressing a particular object within the collection
        /// </param>
        public TdbSearchSet this[int index]
        {
            get
            {
                if (index < 0 || index >= m_searchTrail.Count)
                {
                    throw new TdbException(TdbError.INVALID_ARGUMENT,
                        string.Format(
                            "Index {0} is out of bounds.",
                            index.ToString())
                    );
                }
                return m_searchTrail[index];
            }
        }

        //------------------------------------------------------------------
        internal TdbSearchSet
        AddSearchSet(int searchId)
        {
            XmlDocument req = DOMUtils.createRequest(Session, "QUERY_REQ");
            XmlElement elem = req.DocumentElement;
            elem.SetAttribute("OP", "GET_HISTORY");
            elem.SetAttribute("ID", searchId.ToString());
            TdbSearchSet ss = new TdbSearchSet(Session,
                this, searchId, 0, 0, "", "", m_retrievalTemplate
            );
            // The set is appended to both lists only after this transaction returns, so a
            // transaction that throws leaves the trail and the number list unchanged.
            xmlTransaction(req, "QUERY_RES", this, ss);
            // m_searchSetNumbers and m_searchTrail are kept parallel: position i in one always
            // describes the same set as position i in the other. The delete path in ExecuteImpl
            // depends on this pairing when it removes entries by index.
            m_searchSetNumbers.Add(ss.SearchId);
            ss.Cancelable = Cancelable;
            m_searchTrail.Add(ss);
            return ss;
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Read-only property which gets the affected window (if any) after
        /// the execution of a statement using the <c>Execute()</c> method.
        /// The Affected window object indicates the type of window (history,
        /// display, or show window) that was affected by the latest statement executed
        /// with <c>Execute()</c>.
        /// </summary>
        public TdbKernelWindow
        AffectedWindow
        {
            get { return m_currentKernelWindow; }
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Read-only property which gets the CCL command type after
        /// the execution of a statement using the <see cref="Execute"/> method or
        /// it's xpath analogue.
        /// </summary>
        public TdbCclCommandType CommandType
        {
            get { return m_currentCommandType; }
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Read/write property which gets the most recent term list that was requested with a 
        /// <c>Execute</c> or <c>ExecuteXPath</c> method call.  Note: any subsequent calls to <c>Execute</c> or <c>ExecuteXPath</c> with 
        /// CCL statements other than TERM_LIST will reset the cached term list. So, if you 
        /// need to retain the term list for processing or spanning multiple 
        /// <c>TdbSearch.Execute</c> or <c>TdbSearch.ExecuteXPath</c> calls, make sure you 
        /// copy the term list object (i.e., <c>TdbTermList</c>) into a new <c>TdbTermList</c> 
        /// variable.
        /// </summary>
        public TdbTermList TermList
        {
            get { return m_cclCommand.TermList; }
            set { m_cclCommand.TermList = value; }
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Read-only property which gets the most recent term tree that was requested with a 
        /// <c>Execute</c> or <c>ExecuteXPath</c> method call.  Note: any subsequent calls to <c>Execute</c> or <c>ExecuteXPath</c> with 
        /// CCL statements other than TERM_LIST will reset the cached term tree. So, if you 
        /// need to retain the term list for processing or spanning multiple 
        /// <c>TdbSearch.Execute</c> or <c>TdbSearch.ExecuteXPath</c> calls, make sure you 
        /// copy the term list object (i.e., <c>TdbTermTree</c>) into a new <c>TdbTermTree</c> 
        /// variable.
        /// </summary>
        public TdbTermTree TermTree
        {
            get { return m_cclCommand.TermTree; }
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Write-only property (a.k.a. setter method) that assigns a <c>TdbRecord</c> object
        /// to be used as a retrieval template, i.e., a specification of the units to be
        /// retrieved.
        /// </summary>
        public TdbRecord RetrievalTemplate {
            set {
                m_retrievalTemplate = value;
                m_bCustomTemplateUsed = true;
            }
        }
        
        //------------------------------------------------------------------
        /// <summary>
        /// Read/write property (a.k.a. getter method) that indicates, if true, a
        /// retrieval template of all units, unless custom retrieval template has
        /// been assigned using the <c>RetrievalTemplate</c> method.
        /// </summary>
        public bool
        AutomaticRetrievalTemplate
        {
            get 
            { 
                return m_bAutomaticTemplates; 
            }
            set 
            { 
                m_bAutomaticTemplates = value;
                if( value )
                {
                    m_bCustomTemplateUsed = false;
                }
            }
        }

        /// <summary>
        /// Read-only property that gets the name of the database that was 
        /// most recently selected with a BASE command.
        /// </summary>
        public string CurrentBase
        {
            get { return m_cclCommand.CurrentBase; }
        }

        /// <summary>
        /// Read-only property that gets the name of the thesaurus (term list)
        /// that is at slot 1 of BROWSE subsystem option table.
        /// </summary>
        public string CurrentThesaurusName
        {
            get { return m_cclCommand.CurrentThesaurusName; }
        }

        /// <summary>
        /// Read-only property that gets a definition of the thesaurus (term list)
        /// that is at slot 1 of BROWSE subsystem option table.
        /// </summary>
        public string CurrentThesaurusDef
        {
            get { return m_cclCommand.CurrentThesaurusDef; }
        }

        /// <summary>
        /// Read-write property: get/set boolean value that indicates if, true, to use 
        /// on-demand term list requests <code>.LIST</code> and <code>.START</code> (default), 
        /// if false to use the <code>.INFO</code>method.
        /// </summary>
        public bool UseOnDemandTermLists
        {
            set { m_cclCommand.UseOnDemandTermLists = value; }
            get { return m_cclCommand.UseOnDemandTermLists; }
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Read/write property (a.k.a. getter method) that gets the number of seconds a 
        /// term list retrieval request submitted to the server will be allowed to run in 
        /// the server, as well as for clients waiting for responses from the server.
        /// </summary>
        public int TermListTimeout
        {
            get { return m_cclCommand.TermListTimeout; }
            set { m_cclCommand.TermListTimeout = value; }
        }

        /// <summary>
        /// Read-only property that gets the number of TdbSearchSets that was 
        /// created after an execution of a search statement.
        /// </summary>
        public int LastSearchSetCount { get { return m_lastSetCount; } }

        public bool HistoryReplaced { get { return m_setsReplaced; } }

        /// <summary>
        /// Read/Write Property (getter-setter method) that sets/gets a boolean value indicating
        /// whether to retrieve search hits ("deltas") since the last retrieval.
        /// </summary>
        public bool HistoryDelta
        {
            get
            {
                return m_cclCommand.HistoryDelta;
            }
            set
            {
                m_cclCommand.HistoryDelta = value;
            }
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Method that clears all of the current search sets
        /// </summary>
        public void
        Clear()
        {
            // Deletes each set on the server one at a time. A TdbException on one set is swallowed
            // so the remaining sets are still deleted and the local lists are still emptied.
            foreach (int searchid in m_searchSetNumbers)
            {
                try
                {
                    m_cclCommand.ExecDirect("{_DEL} {_SXX}=" + searchid.ToString());
                }
                catch (TdbException) { ; }
            }
            // The local state is reset even when some server deletions failed, so afterwards the
            // client no longer tracks those sets.
            m_searchTrail.Clear();
            m_searchSetNumbers.Clear();
            m_cclCommand.ClearMessages();
            m_lastSetCount = 0;
            m_setsReplaced = false;
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Releases resources held by this search object, including search sets, and
        /// session-server counterparts.
        /// </summary>
        public void
        Close()
        {
            // clear search sets, search set numbers, 
            Clear();

            // clear session/kernel windows related to this search object
            m_winHistory.Close();
            m_winDisplay.Close();
            m_winShow.Close();
            m_winSysInfo.Close();

            // if exist clear lazy object caches that were created for this search object
            // normally they are created for xpath search operations.
            if (null != m_dbdesigns)
            {
                m_dbdesigns.Clear();
            }
            if (null != m_autoTemplates)
            {
                m_autoTemplates.Clear();
            }
        }

        //------------------------------------------------------------------
        /// <summary>
        /// method which given search set id number will return a search set instance.
        /// If no search set is identified, a null value will be returned.
        /// </summary>
        /// <param name="searchId">integer search set id to look up.</param>
        /// <returns></returns>
        public
        TdbSearchSet
        GetSearchSetById(int searchId)
        {
            // Linear scan in history order. If two sets share an id, the earliest one wins.
            // Returns null when the trail is empty or has no match.
            foreach (TdbSearchSet ss in m_searchTrail)
            {
                if (ss.SearchId == searchId)
                {
                    return ss;
                }
            }
            return null;
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Method which will submit a search request that follows the
        /// standard Common Command Language (CCL) syntax as described in
        /// the CCL reference (e.g., <c>FIND WORD SEARCH</c>)
        /// </summary>
        /// <param name="cclStatement">
        /// CCL statement to execute
        /// </param>
        public void
        Execute(string cclStatement)
        {
            ExecuteImpl(cclStatement, false, false);
        }

        //------------------------------------------------------------------
        /// <summary>
        /// Method which will submit a search request that is an XPath expression.
        /// This mode of searching allows XML expressions such as occur in the
        /// <see href="http://www.w3c.org/TR/XPath">W3C XPath Specification</see>.
        /// </summary>
        /// <param name="xpathStatement">
        /// an XPath search expression.
        /// </param>
        public void
        ExecuteXPath(string xpathStatement)
        {
            ExecuteImpl(xpathStatement, true, false);
        }

        /// <summary>
        /// Shared path for CCL, XPath and delete statements. isDeleteOp changes only how a
        /// HistoryReplace response is applied: kept sets are retained in place instead of the whole
        /// trail being rebuilt.
        /// </summary>
        private void
        ExecuteImpl(string statement, bool isXpath, bool isDeleteOp)
        {
            // Per-statement state is reset before the command runs. If ExecDirect or ExecXPath
            // throws, callers therefore see zero counts, no affected window and the Misc command
            // type, never values left over from the previous statement.
            m_lastSetCount = 0;
            m_setsReplaced = false;
            m_currentKernelWindow = null;
            m_currentCommandType = TdbCclCommandType.Misc;
            m_cclCommand.ClearMessages();
            if (isXpath)
            {
                m_cclCommand.ExecXPath(statement);
            }
            else
            {
                m_cclCommand.ExecDirect(statement);
            }
            m_currentKernelWindow = m_cclCommand.AffectedWindow;
            m_currentCommandType = m_cclCommand.CommandType;
            switch( m_currentCommandType )
            {
            // Each reported update appends one new set to the end of both parallel lists. For
            // example, a statement producing two sets while three exist leaves five sets and
            // LastSearchSetCount 2. Only this path passes the DidYouMean suggestion to the sets.
            case TdbCclCommandType.HistoryUpdate:
                {
                    IList<TdbHistoryDetail> updates = m_cclCommand.HistoryUpdates;
                    for( int i=0; i<updates.Count; i++ )
                    {
                        TdbHistoryDetail hd = updates[i];
                        TdbSearchSet ss = new TdbSearchSet( Session, this, hd, m_cclCommand.DidYouMean, m_retrievalTemplate );
                        ss.Cancelable = Cancelable;
                        m_searchTrail.Add( ss );
                        m_searchSetNumbers.Add( hd.SearchId );

                        m_lastSetCount++;
                    }
                }
                break;
            case TdbCclCommandType.HistoryReplace:
                {
                    IList<TdbHistoryDetail> replacements = m_cclCommand.HistoryUpdates;

                    // LastSearchSetCount reports the number of sets the server returned, even in
                    // the delete path, where no new set objects are created.
                    m_lastSetCount = replacements.Count;
                    m_setsReplaced = true;
                    
                    if( isDeleteOp )
                    {
                        // Walks backwards so that RemoveAt(i) does not shift the indexes still to
                        // be visited. Any local set whose id is absent from the server's list is
                        // dropped from both lists at the same index. Existing set objects are
                        // kept, so their record caches and settings survive.
                        for( int i=m_searchSetNumbers.Count-1; i>=0; i-- )
                        {
                            bool bFound = false;
                            for( int j=0; !bFound && j<replacements.Count; j++ )
                            {
                                TdbHistoryDetail hd = replacements[j];
                                if( hd.SearchId == m_searchSetNumbers[i] )
                                {
                                    bFound = true;
                                }
                            }
                            if( !bFound )
                            {
                                m_searchSetNumbers.RemoveAt( i );
                                m_searchTrail.RemoveAt( i );
                            }
                        }
                    }
                    else
                    {
                        // Outside a delete, the server's list replaces the history entirely. Every
                        // set is rebuilt with an empty DidYouMean, and earlier set objects are no
                        // longer reachable through this search.
                        m_searchTrail.Clear();
                        m_searchSetNumbers.Clear();

                        for( int i=0; i<replacements.Count; i++ )
                        {
                            TdbHistoryDetail hd = replacements[i];
                            TdbSearchSet ss = new TdbSearchSet( Session, this, hd, "", m_retrievalTemplate );
                            ss.Cancelable = Cancelable;
                            m_searchTrail.Add( ss );
                            m_searchSetNumbers.Add( hd.SearchId );
                        }
                    }
                }
                break;
            case TdbCclCommandType.TermList:
                m_currentTermList = m_cclCommand.TermList;
                break;
            case TdbCclCommandType.TermTree:
                m_currentTermTree = m_cclCommand.TermTree;
                break;
            // A Misc result whose only message code is 33699 is promoted to HistoryReplace with an
            // empty history. Both lists are cleared and HistoryReplaced becomes true, while
            // LastSearchSetCount stays 0.
            case TdbCclCommandType.Misc:
                if( m_cclCommand.CodeList.Count==1 && m_cclCommand.CodeList[0]==33699 )
                {
                    m_currentCommandType = TdbCclCommandType.HistoryReplace;
                    m_searchTrail.Clear();
                    m_searchSetNumbers.Clear();
                    m_setsReplaced = true;
                }
                break;
            case TdbCclCommandType.Output:
                break;
            }
            // Messages and codes are copied pairwise, up to the shorter of the two lists, into
            // this provider's own messages. The command's copies are then cleared so they are not
            // reported again by the next statement.
            if (m_cclCommand.HasMessages)
            {
                IList<string> msgs = m_cclCommand.MessageList;
                IList<int> codes = m_cclCommand.CodeList;
                for (int n = 0; n < msgs.Count && n < codes.Count; n++)
                {
                    addMsg(codes[n], msgs[n]);
                }
                m_cclCommand.ClearMessages();
            }
        }

        //------------------------------------------------------------------
        void
        InitSelf()
        {
            m_searchTrail = new System.Collections.Generic.List<TdbSearchSet>();
            m_searchSetNumbers = new System.Collections.Generic.List<int>();
            m_cclCommand = new TdbCclCommand(Session);
            m_currentKernelWindow = null;
            m_winHistory = new TdbKernelWindow(Session, TdbKernelWindowType.History);
            m_winDisplay = new TdbKernelWindow(Session, TdbKernelWindowType.Display);
            m_winShow = new TdbKernelWindow(Session, TdbKernelWindowType.Show, 20, 80);
            m_winSysInfo = new TdbKernelWindow(Session, TdbKernelWindowType.SysInfo, 20, 80);
            m_cclCommand.MapKernelWindow(m_winHistory);
            m_cclCommand.MapKernelWindow(m_winDisplay);
            m_cclCommand.MapKernelWindow(m_winShow);
            m_cclCommand.MapKernelWindow(m_winSysInfo);
            m_retrievalTemplate = null;
            m_autoTemplates = null;
            m_dbdesigns = null;
        }

        /// <summary>
        /// Routed through ExecuteImpl with isDeleteOp set, so the server's reply trims this
        /// search's lists rather than rebuilding them, and any messages are collected as for any
        /// other statement.
        /// </summary>
        internal void DeleteSearchSet(int searchId)
        {
            ExecuteImpl("{_DEL} {_SXX}=" + searchId.ToString(), false, true);
        }

        /// <summary>
        /// Cached per database name, case-insensitively, because the key is upper-cased. A null
        /// name maps to the "" key. If dbDesign.Get throws, nothing is cached and the next call
        /// tries again.
        /// </summary>
        internal TdbDatabaseDesign GetDbDesign(string database)
        {
            string key = (database != null) ? database.ToUpper() : "";
            if( m_dbdesigns != null && m_dbdesigns.ContainsKey( key ) )
            {
                return m_dbdesigns[ key ];
            }
            TdbDatabaseDesign dbDesign = new TdbDatabaseDesign( Session );
            dbDesign.Get( database );
            if( null == m_dbdesigns )
            {
                m_dbdesigns = new System.Collections.Generic.Dictionary<string, TdbDatabaseDesign>();
            }
            m_dbdesigns.Add( key, dbDesign );
            return dbDesign;
        }

        /// <summary>
        /// Cached per upper-cased database name, like GetDbDesign. Graph databases get a
        /// TdbGraphRecord and others a TdbRecord built from the design. If fetching the design
        /// throws TdbException, a plain TdbRecord is cached instead, so that database is not
        /// retried for the life of this cache.
        /// </summary>
        internal TdbRecord GetAutoTemplate( string database )
        {
            string key = (database != null) ? database.ToUpper() : "";
            if( m_autoTemplates != null && m_autoTemplates.ContainsKey( key ) )
            {
                return m_autoTemplates[ key ];
            }

            // lazily create and cache based on database name or graph template, if the database supports it
            TdbRecord template = null;
            try
            {
                TdbDatabaseDesign dbDesign = GetDbDesign( database );
                if( dbDesign.IsGraph )
                {
                    template = new TdbGraphRecord( Session, dbDesign );
                }
                else
                {
                    template = new TdbRecord( Session, dbDesign, true );
                }
            }
            catch( TdbException )
            {
                // some sort of error fetching the resource, specs etc.
                // just use default template
                template = new TdbRecord( Session );
            }
            if( null == m_autoTemplates )
            {
                m_autoTemplates = new System.Collections.Generic.Dictionary<string, TdbRecord>();
            }
            m_autoTemplates.Add( key, template );
            return template;
        }

        /// <summary>
        /// Getter-setter method for TdbSearch cancelable flag.
        /// </summary>
        public override bool
        Cancelable
        {
            // The accessors lock on this instance, the same lock taken by Cancel, so a flag change
            // from another thread does not interleave with a cancel.
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
            get
            {
                return base.Cancelable;
            }
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
            set
            {
                // The flag is pushed down to the CCL command and to every existing set. Sets
                // created later copy it when they are created in AddSearchSet and ExecuteImpl.
                // m_cclCommand is null-checked because a base constructor may call this setter
                // before InitSelf has run.
                base.Cancelable = value;
                if( null != m_cclCommand )
                {
                    m_cclCommand.Cancelable = value;
                }
                foreach( TdbSearchSet ss in m_searchTrail )
                {
                    ss.Cancelable = Cancelable;
                }
            }
        }

        /// <summary>
        /// Cancel the search operation and, if possible, session-server communication. Used by a thread
        /// other than the one executing the search operation to cancel the search operation and session-server
        /// communications. Session IO cancellation is a best-effort operation.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
        public override void
        Cancel()
        {
            // Cancels this provider first and then the CCL command. Search sets are not cancelled
            // here; each one cancels its own record set.
            base.Cancel();
            if( null != m_cclCommand )
            {
                m_cclCommand.Cancel();
            }
        }

        /// <summary>
        /// Get a TdbSearchSet enumerator. Allows you iterate through the search sets by using <c>foreach</c>
        /// for each (search set) in the enumerable collection. Algorithm uses a <c>IList</c> enumerator as
        /// its internal counter.
        /// </summary>
        /// <returns>TdbSearchSet enumerator for this search object</returns>
        public System.Collections.Generic.IEnumerator<TdbSearchSet>
        GetEnumerator()
        {
            return m_searchTrail.GetEnumerator();
        }

        System.Collections.IEnumerator
        System.Collections.IEnumerable.GetEnumerator()
        {
            return m_searchTrail.GetEnumerator();
        }
    }
}
