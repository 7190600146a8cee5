using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using TelraNo.Trip.Obsaria.Utils;
using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Ccl {
  /// <summary>
  /// Implements phrase indexes.
  /// </summary>
  [System.CLSCompliant(true)]
  public class TdbTermList: DOMSink, IEnumerable<TdbTerm> {
    private static int MAX_BLOCK_SIZE = 10000;
    private int termsetId;
    private int termCount;
    private int blockNumber;
    private int termIndex;
    private int blockSize;
    private int blockLimit;
    private bool useOnDemandDisplay;
    private string command;
    private bool isvalid;

    private TdbTermCommandDispatcher dispatcher;
    private Dictionary<int, List<TdbTerm>> termCache;
    private LinkedList<int> termCacheLru;


    /// <summary>Basic constructor. Create TdbTermList object.</summary>
    public TdbTermList() : base() {
      termCount = 0;
      termCache = null;
      termCacheLru = null;
      blockNumber = 0;
      blockSize = 100;
      blockLimit = 100;         // max blocks of terms (100 terms per block) in the cache
      useOnDemandDisplay = true;
      termsetId = -1;
      dispatcher = null;
      termIndex = 0;
      command = "";
      isvalid = false;
    }


    /// <summary>Destructor.</summary>
    ~TdbTermList() {
      // This releases the server-side termset even when Close was never called, and it may send a
      // request from the finalizer thread.
      Close();
    }


    private class TdbTermCommandDispatcher: TdbSessionObject {
      private int timeout;
      private long lastAccess;

      internal TdbTermCommandDispatcher(TdbSession ses, int timeoutSeconds) : base(ses, ses.SessionType) {
        // ToFileTime counts 100-nanosecond ticks, so dividing by 10,000,000 gives whole seconds.
        lastAccess = (DateTime.Now.ToFileTime()/TimeSpan.TicksPerSecond);
        timeout = timeoutSeconds;
      }

      internal bool Valid {
        get {
          // A timeout of 0 means the dispatcher never expires.
          return (timeout == 0) || ((DateTime.Now.ToFileTime()/TimeSpan.TicksPerSecond) - lastAccess < timeout);
        }
      }

      internal void Route(XmlDocument request, string expected, DOMSink sink) {
        if (timeout > 0 && !Valid) {
          throw new TdbException(TdbError.TIMEOUT, "An on-demand term list has timed out.");
        }

        // If xmlTransaction throws, lastAccess stays 0, so Valid is false from then on whenever a
        // timeout is set.
        lastAccess = 0;
        xmlTransaction(request, expected, this.Session, sink);
        if (timeout > 0) {
          lastAccess = (DateTime.Now.ToFileTime()/TimeSpan.TicksPerSecond);
        }
      }
    }


    /// <summary>Handle a term or termset node from a server response.</summary>
    /// <param name="node">The xml node to be processed.</param>
    /// <param name="arg">Not used.</param>
    public virtual void sinkNode(XmlNode node, object arg) {
      if (node.Name.Equals("TERM")) {
        XmlElement tn = (XmlElement)node;
        string termName = tn.GetAttribute("NAME");
        long numberOfDocuments = DOMUtils.getLongAttr(tn, "RECS", 0);
        string recs = DOMUtils.getStringAttr(node, "BASELINE_RECS");
        if (recs != null && recs.Length > 0) {
          long baselineRecs;
          // An unparsable BASELINE_RECS becomes 0. A missing or empty one uses the constructor
          // without a baseline.
          if (!long.TryParse(recs, out baselineRecs)) {
            baselineRecs = 0;
          }
          this.Add(new TdbTerm(termName, numberOfDocuments, baselineRecs));
        } else {
          this.Add(new TdbTerm(termName, numberOfDocuments));
        }

      } else if (node.Name.Equals("TERMSET_TERM")) {
        XmlElement tn = (XmlElement)node;
        string termName = tn.GetAttribute("NAME");
        long numberOfDocuments = DOMUtils.getLongAttr(tn, "RECS", 0);
        string recs = DOMUtils.getStringAttr(node, "BASELINE_RECS");
        if (recs != null && recs.Length > 0) {
          long baselineRecs;
          if (!long.TryParse(recs, out baselineRecs)) {
            baselineRecs = 0;
          }
          this.Add(new TdbTerm(termName, numberOfDocuments, baselineRecs));
        } else {
          this.Add(new TdbTerm(termName, numberOfDocuments));
        }
      } else if (node.Name.Equals("TERMSET")) {
        // This is -1 if the attribute is absent, and then Close sends no DELETE.
        termsetId = DOMUtils.getIntegerAttr(node, "TERMSET_ID", -1);
      }
    }


    /// <summary>Get number of terms.</summary>
    public int Count {
      get {
        return termCount;
      }
    }


    /// <summary>Is it a on-demand list?</summary>
    public bool IsOnDemand {
      get {
        return useOnDemandDisplay;
      }
    }


    /// <summary>Get the term command string.</summary>
    public string Command {
      get {
        return command;
      }
    }


    /// <summary>Is term list still valid or has it timed out. Also see the timeout parameter in INQUIRE command.</summary>
    public bool Valid {
      get {
        return isvalid && dispatcher.Valid;
      }
    }


    /// <summary>
    /// Iterate this list using a action object.
    /// <code>
    ///   TdbSession session = server.OpenSession();
    ///   TdbTermList list = session.Inquire("INDEX_9_1 ADJ",  20, 50, true);
    ///   
    ///   // Using action object to iterate this list
    ///   list.ForEach(delegate(TdbTerm term) {
    ///     Console.WriteLine(term.Name);
    ///     Console.WriteLine(term.NumDocuments);
    ///   });
    /// </code>
    /// </summary>
    public void ForEach(Action<TdbTerm> action) { 
      // Each term goes through the indexer, so on-demand lists fetch blocks as needed and may
      // evict earlier ones.
      for (int i = 0; i < termCount; i++) {
        action(this[i]);
      }
    }

    /// <summary>Copy this list to a array.</summary>
    public TdbTerm[] ToArray() {
      TdbTerm[] term_copy = new TdbTerm[termCount];
      for (int i = 0; i < termCount; i++) {
        term_copy[i] = this[i];
      }
      return term_copy;
    }

    /// <summary>Clear the list. Set the list to empty state.</summary>
    public void Clear() {
      termCount = 0;
      termsetId = -1;
      dispatcher = null;
      termIndex = 0;
      command = "";
      isvalid = false;

      if (termCache != null) {
        termCache.Clear();
      }

      if (termCacheLru != null) {
        termCacheLru.Clear();
      }
    }


    /// <summary>Close on-demand unselect. This method should be called when you are not going to re-use this terms. The term-list will be reseted.</summary>
    public void Close() {
      // Failures are swallowed, so the finalizer and InitNewList cannot throw from here, and Clear
      // always runs.
      if (termsetId >= 0 && dispatcher != null) {
        try {
          XmlDocument reqDoc = DOMUtils.createRequest(dispatcher.Session, "TERM_REQ");
          XmlElement reqRoot = reqDoc.DocumentElement;

          reqRoot.SetAttribute("OP", "DELETE");
          DOMUtils.setIntegerAttr(reqRoot, "TERMSET_ID", termsetId);
          dispatcher.Route(reqDoc, "TERM_RES", this);
        } catch (Exception) {
          // Ignore on failure
        }
      }

      Clear();
    }


    /// <summary>Get term at position index. Terms not in the cache are fetched from the server for on-demand lists.</summary>
    public TdbTerm this[int index] {
      get { 
        TdbTerm term = null;
        List<TdbTerm> block = null;
        
        
        if (index >= termCount) {
          throw new TdbException(TdbError.INVALID_ARGUMENT, "No term at index " + index + " (out of bounds)");
        }

        // Init cache
        if (termCache == null) {
          termCache = new Dictionary<int, List<TdbTerm>>();
        }

        if (termCacheLru == null) {
          termCacheLru = new LinkedList<int>();
        }

        // Calulate block from index
        blockNumber = IndexToBlock(index);


        // Get block
        if(!termCache.ContainsKey(blockNumber)) {
          // No block in cache, request from server?
          if(useOnDemandDisplay) {
            // calculate limits and store it
            int from = 1 + (blockNumber - 1) * blockSize;
            int to = from + blockSize - 1;

            if (to > termCount) {
              to = termCount;
            }
            
            // Just needed for address calcluation
            termIndex = from - 1;
            // This stays false if Route throws, and is set true only after the reply has been
            // stored.
            isvalid = false;

            // send request 
            XmlDocument reqDoc = DOMUtils.createRequest(dispatcher.Session, "TERM_REQ");
            XmlElement reqRoot = reqDoc.DocumentElement;

            reqRoot.SetAttribute("OP", "GET");
            DOMUtils.setIntegerAttr(reqRoot, "TERMSET_ID", termsetId);
            DOMUtils.setIntegerAttr(reqRoot, "FROM", from);
            DOMUtils.setIntegerAttr(reqRoot, "TO", to);

            dispatcher.Route(reqDoc, "TERM_RES", this);
            isvalid = true;

            try {
              // If the server returned no terms for the range, no block was created, and the
              // exception below reports it.
              block = termCache[blockNumber];
            } catch (KeyNotFoundException) {
              // This should never destroy program flow
              block = null;
            }
          } else {
            // terms out of range, server should not return this. We have to exit
            // general index range error
            isvalid = false;
            throw new TdbException(TdbError.GENERAL_ERROR, "Term index " + index + " is valid, but no such term has been retrieved from the server.");
          }
        } else {
          // Ensure LRU invariance
          termCacheLru.Remove(blockNumber);
          termCacheLru.AddFirst(blockNumber);
          
          try {
            block = termCache[blockNumber];
          } catch (KeyNotFoundException) {
            // This should never destroy program flow
            isvalid = false;
            block = null;
          }
        }
        
        // This is the position inside the block. For example, index 250 in block 3 is slot 50.
        int blockIndex = index - (blockNumber - 1) * blockSize;
        
        // Select term
        if (block != null && blockIndex < block.Count) {
          term = block[blockIndex];
        } else if (block == null) {
          isvalid = false;
          throw new TdbException(TdbError.GENERAL_ERROR, "Term index " + index + " is valid, but term cache contains no corresponding term.");
        }

        // Double sanity check: null-term shouldn't happen			
        if (term == null) {
          isvalid = false;
          throw new TdbException(TdbError.GENERAL_ERROR, "Term could not be retrieved (null term at specified index)");
        }

        // all ok
        return term;
      }
    }


    /// <summary>Initiate a new term list, closing any old term. Normally only called internally from the TdbSession class.</summary>
    internal void InitNewList(TdbSession session, int tsid, int termCount, bool useOnDemandDisplay, int blockSize, int timeout) {
      // Any earlier server termset is deleted before termsetId is overwritten.
      Close();

      int odTimeout = useOnDemandDisplay ? timeout : 0;  		// No timeout for INQUIRE WITH NDD()
      
      this.termCount = termCount;
      this.blockSize = blockSize;
      this.useOnDemandDisplay = useOnDemandDisplay;

      // Create a dispatcher
      this.dispatcher = new TdbTermCommandDispatcher(session, odTimeout);

      termsetId = tsid;
      // The CREATE reply carries a TERMSET node, and sinkNode stores its id in termsetId.
      if (useOnDemandDisplay && tsid < 0) {
        // create a new termset on server
        XmlDocument reqDoc = DOMUtils.createRequest(dispatcher.Session, "TERM_REQ");
        XmlElement reqRoot = reqDoc.DocumentElement;

        reqRoot.SetAttribute("OP", "CREATE");
        DOMUtils.setIntegerAttr(reqRoot, "TIMEOUT", timeout);
        dispatcher.Route(reqDoc, "TERM_RES", this);
      }

      this.isvalid = true;
    }


    /// <summary>Set block size</summary>
    internal void SetBlockSize(int newBlockSize) {
      // Cached blocks were laid out with the old size and cannot be reused, so they are dropped.
      // The new size is capped at MAX_BLOCK_SIZE.
      if (blockSize > 0 && newBlockSize != blockSize) {
        // Clear cache, size has changed
        if (termCache != null) {
          termCache.Clear();
        }

        if (termCacheLru != null) {
          termCacheLru.Clear();
        }

        blockSize = (newBlockSize > MAX_BLOCK_SIZE) ? MAX_BLOCK_SIZE : newBlockSize;
      }
    }


    /// <summary>Set command.</summary>
    internal void SetCommand(string cmd) {
      command = cmd;
    }


    private int IndexToBlock(int index) {
      // Blocks are numbered from 1, while indexes start at 0. With blockSize 100, index 250 falls
      // in block 3, which holds indexes 200 to 299.
      return 1 + ((index - (index % blockSize)) / blockSize);
    }


    /// <summary>Iterator helper.</summary>
    private class TdbTermEnumerator: IEnumerator<TdbTerm> {
      private TdbTermList termList;
      private int currentIndex;


      internal TdbTermEnumerator(TdbTermList tlist) {
        termList = tlist;
        currentIndex = -1;
      }


      /// <summary>Get current element.</summary>
      TdbTerm IEnumerator<TdbTerm>.Current {
        get {
          return termList[currentIndex];
        }
      }


      void IDisposable.Dispose() {
      }


      /// <summary>Get current element.</summary>
      object IEnumerator.Current {
        get {
          // Before the first MoveNext this returns null instead of reading the list.
          if (currentIndex < 0) {
            return null;
          } else {
            return termList[currentIndex];
          }
        }
      }


      /// <summary>Move to next.</summary>
      bool IEnumerator.MoveNext() {
        bool more = true;

        // The bound is read from Count on every step. Reading Current may contact the server for
        // on-demand lists.
        if (currentIndex + 1 < termList.Count) {
          currentIndex++;
        } else {
          more = false;
        }
        return more;
      }


      /// <summary>Reset enumerator.</summary>
      void IEnumerator.Reset() {
        currentIndex = -1;
      } 
    }


    /// <summary>Add term to list.</summary>
    internal bool Add(TdbTerm e) {
      // Init cache
      if (termCache == null) {
        termCache = new Dictionary<int, List<TdbTerm>>();
      }

      if (termCacheLru == null) {
        termCacheLru = new LinkedList<int>();
      }

      // Calculate block from index
      blockNumber = IndexToBlock(termIndex);

      // Get or create block
      List<TdbTerm> block = null;

      if (!termCache.ContainsKey(blockNumber)) {
        // No block in cache, create a new one from index
        block = new List<TdbTerm>(blockSize);

        // Add empty block
        termCache[blockNumber] = block;

        // Add to LRU list
        termCacheLru.AddFirst(blockNumber);

        // Check LRU block limit
        if (!useOnDemandDisplay && termCacheLru.Count > blockLimit) {
          // increase block limit, we need to store all the blocks for non NDD
          blockLimit = termCacheLru.Count;
        } else if (useOnDemandDisplay) {
          // The new block is already at the front, so the oldest blocks go first, and the loop
          // leaves fewer than blockLimit blocks cached.
          while (termCacheLru.Count >= blockLimit) {
            // Remove oldest block from cache
            int rmBlock = termCacheLru.Last.Value;
            termCacheLru.RemoveLast();
            termCache.Remove(rmBlock);
          }
        }
      } else {
        // Ensure LRU invariance
        termCacheLru.Remove(blockNumber);
        termCacheLru.AddFirst(blockNumber);
        block = termCache[blockNumber];
      }

      // Calculate block index
      int blockIndex = termIndex;
      // For example, termIndex 230 with blockSize 100 is block 3, slot 30.
      if (blockNumber > 1) {
        blockIndex -= (blockNumber - 1) * blockSize;
      }

      // Ensure size, actually it can only be off by one element, the new one
      while (block.Count <= blockIndex) {
        // We only add nulls
        block.Add(null);
      }

      // Insert term
      block[blockIndex] = e;
      termIndex++;


      // Update termCount 
      if (!useOnDemandDisplay && termIndex > termCount) {
        termCount = termIndex;
      }

      return true;
    }

    /// <summary>Iterator.</summary>
    IEnumerator<TdbTerm> IEnumerable<TdbTerm>.GetEnumerator() {
      return new TdbTermEnumerator(this);
    }


    /// <summary>Iterator.</summary>
    IEnumerator IEnumerable.GetEnumerator() {
      return new TdbTermEnumerator(this);
    }
  }
}
