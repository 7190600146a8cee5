using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Utils;


namespace TelraNo.Trip.Obsaria.Ccl
{
	/// <summary>
	/// The TdbCclCommand object is sent to the TRIP Kernel to execute CCL
	/// commands.  Only one operation can be pending on a TdbSession
	/// </summary>
	[CLSCompliant(true)]
	public class TdbCclCommand : TdbMessageProvider, DOMSink {
		/// CCL Result Types -
		private TdbCclCommandType m_type;

		// Mapped windows
		private TdbKernelWindow m_affected;
		private TdbTermList m_terms;			// result MAY be here.
		private TdbTermTree m_tree;				// result MAY be here!
		private List<TdbHistoryDetail> m_history;
		private Dictionary<TdbKernelWindowType, TdbKernelWindow> m_windows;

		// additional info:	
		private string m_base;                  // current base - after 'USE queryBase'
		private string m_parsed;				// how TRIP interpreted the query
		private string m_dym;

		// Did the thesaurus change name or def
		private string m_currentThesaurusName;
		private string m_currentThesaurusDef;

		// TRIP 7.0 on-demand term lists
		private bool m_useOnDemandTermLists;
		private int m_termListTimeout;

		// TRIP 8.2 history deltas
		private bool m_historyDeltas;

		/// <summary>
		/// Create TdbCclCommand
		/// </summary>
		/// <param name="session">The session</param>
		public TdbCclCommand(TdbSession session)
			: base(session, TdbInterfaceType.PHYSICAL) {
			m_windows = new Dictionary<TdbKernelWindowType, TdbKernelWindow>();
			m_affected = null;
			m_history = new List<TdbHistoryDetail>();
			m_type = TdbCclCommandType.Misc;
			m_base = "";
			m_dym = "";
			m_currentThesaurusName = "";
			m_currentThesaurusDef = "";
			m_useOnDemandTermLists = false;
			m_termListTimeout = 120;
			m_historyDeltas = false;

			m_terms = new TdbTermList();
			m_tree = new TdbTermTree();
			// Each output type has a window from the start, so a reply naming one of these types
			// finds an entry in m_windows even before any MapKernelWindow call.
			m_windows[TdbKernelWindowType.Show] = new TdbKernelWindow(session);
			m_windows[TdbKernelWindowType.Expand] = new TdbKernelWindow(session);
			m_windows[TdbKernelWindowType.SysInfo] = new TdbKernelWindow(session);
			m_windows[TdbKernelWindowType.PrintLocal] = new TdbKernelWindow(session);
		}

		/// <summary>
		/// type of CCL command
		/// </summary>
		public TdbCclCommandType CommandType {
			get { return m_type; }
		}

		/// <summary>
		/// Returns the "did you mean?" string - or "".
		/// </summary>
		public string DidYouMean {
			get { return m_dym; }
		}

		/// <summary>
		/// Returns the current thesaurus name.
		/// </summary>
		public string CurrentThesaurusName {
			get { return m_currentThesaurusName; }
		}

		/// <summary>
		/// Returns the result from the USE THESAURUS def statement
		/// </summary>
		public string CurrentThesaurusDef {
			get { return m_currentThesaurusDef; }
		}

		/// <summary>
		/// Whether we want to support on-demand TermLists.
		/// Turning on paging on the term list leads us to pull-down a subset
		/// of the term list.  If the user wants more results, the command
		/// will re-issue ALL commands to pull-down more terms.
		/// This is an advanced feature requiring TRIP 7.0 or more up-to-date servers
		/// </summary>
		public bool UseOnDemandTermLists {
			get { return m_useOnDemandTermLists; }
			set {
				// Only turning the feature on is checked; turning it off always succeeds.
				if (value && !this.Session.SupportsFeature(TdbTripFeature.OnDemandTermLists)) {
					throw new TdbException(TdbError.GENERAL_ERROR, "On-demand term lists require TRIPsystem 7.0 or later - you are using TRIPsystem " + Session.Version);
				}
				m_useOnDemandTermLists = value;
			}
		}



		/// <summary>
		/// Can only be set/queried when on demand term lists are turned on!
		/// When set, this setting informs the server to cache on-demand term lists
		/// for this amount of time in seconds, in case the user supplies a different
		/// term range.
		/// 
		/// WARNING: Older TRIP's (pre 8.1) always return 120 seconds regardless
		/// of this setting.
		/// </summary>
		public int TermListTimeout {
			get { return m_termListTimeout; }
			// Negative values are stored as 0; for example -5 becomes 0.
			set { m_termListTimeout = (value > 0) ? value : 0; }
		}


		/// <summary>
		/// returns a list of query history details.  The history contain the
		/// TRIP'ified CCL operations, the base and search ID number.
		/// </summary>
		public IList<TdbHistoryDetail> HistoryUpdates {
			get { return m_history.AsReadOnly(); }
		}

		/// <summary>
		/// Return the window affected by this command.  The type of window
		/// affected will be indicated by the returned value.  Will return NULL
		/// if no window was affected.
		/// </summary>
		public TdbKernelWindow AffectedWindow {
			get { return m_affected; }
		}


		/// <summary>
		/// Return the current base name.
		/// </summary>
		public string CurrentBase {
			get { return m_base; }
		}

		/// <summary>
		/// TRIPs interpretation of the command AFTER macro expansion
		/// </summary>
		public string ParsedCcl {
			get { return m_parsed; }
		}


		/// <summary>
		/// Returns the term list filled by this command.
		/// </summary>
		public TdbTermList TermList {
			get { return m_terms; }
			set {
				// The supplied list is cleared at once, so any terms it already held are lost.
				m_terms = value;
				m_terms.Clear();
			}
		}

		/// <summary>
		/// Returns the thesaurus tree for QUERY_RES messages.
		/// </summary>
		public TdbTermTree TermTree {
			get { return m_tree; }
			set {
				m_tree = value;
				m_tree.Clear();
			}
		}


		/// <summary>
		/// True is history deltas are supported, is active or should be used.
		/// </summary>
		public bool HistoryDelta {
			get { return m_historyDeltas; }
			set { m_historyDeltas = value; }
		}


		/// <summary>
		/// Performs a CHECKPOINT on the Session
		/// Executing a Checkpoint allows the client to perform a ROLLBACK
		/// to this point - "undo"
		/// </summary>
		public void CheckPoint() {
			XmlDocument xmlReq = DOMUtils.createRequest(this.Session, "QUERY_REQ");
			xmlReq.DocumentElement.SetAttribute("OP", "CHECKPOINT");
			xmlTransaction(xmlReq, "QUERY_RES", this);
		}

		/// <summary>
		/// Executing a Rollback from the last checkpoint allows the client to
		/// undo any changes to the kernel windows, and to discard any previous
		/// CCL operations - as included in the History details.
		/// </summary>
		public void RollbackToCheckPoint() {
			XmlDocument xmlReq = DOMUtils.createRequest(this.Session, "QUERY_REQ");
			xmlReq.DocumentElement.SetAttribute("OP", "ROLLBACK");
			xmlTransaction(xmlReq, "QUERY_RES", this);
		}

		/// <summary>
		/// Call this methond to MAP a KernelWindow.  Executing various
		/// RPC commands to the server with an unMAP kernelWindow will get
		/// your destination unknown errors.
		/// </summary>
		/// <param name="window">window you wish to MAP</param>
		public void MapKernelWindow(TdbKernelWindow window) {
			XmlDocument xmlReq = DOMUtils.createRequest(this.Session, "WINDOW_REQ");
			XmlElement root = xmlReq.DocumentElement;
			root.SetAttribute("OP", "MAP");
			root.SetAttribute("TYPE", window.Name);
			DOMUtils.setIntegerAttr(root, "ID", window.Id);

			xmlTransaction(xmlReq, "WINDOW_RES", this);
			// The map is stored only after the transaction returns; if it throws, the older window
			// for this type stays in use.
			m_windows[window.Type] = window;
		}


		/// <summary>
		/// Call this method to execute any CCL statement - both query and
		/// window navigation.  The executor for the query is TRIP itself,
		/// so exact CCL compliance depends on the type of server.
		/// </summary>
		public void ExecDirect(string command) {
			XmlDocument xmlReq = DOMUtils.createRequest(this.Session, "QUERY_REQ");
			XmlElement root = xmlReq.DocumentElement;

			root.SetAttribute("OP", "QUERY");

			XmlElement q = xmlReq.CreateElement("QUERY");
			q.SetAttribute("DIALECT", "CCL");
			// HISTORY_DELTA and PAGED_DISPLAY are sent only for CCL; ExecXPath never sets them.
			if (m_historyDeltas) {
				q.SetAttribute("HISTORY_DELTA", "T");
			}
			if (m_useOnDemandTermLists) {
				q.SetAttribute("PAGED_DISPLAY", "T");
			}

			q.AppendChild(xmlReq.CreateTextNode(command));
			root.AppendChild(q);

			// reset DOM sink variables
			m_dym = "";
			m_history.Clear();
			m_type = TdbCclCommandType.Misc;
			m_affected = null;

			xmlTransaction(xmlReq, "QUERY_RES", this, this);
		}

		/// <summary>
		/// Call this method to execute a query bypassing CCL query parser, and
		/// use a direct XPath query.
		/// </summary>
		public void ExecXPath(string xpathStatement) {
			XmlDocument xmlReq = DOMUtils.createRequest(this.Session, "QUERY_REQ");
			XmlElement root = xmlReq.DocumentElement;

			root.SetAttribute("OP", "QUERY");

			XmlElement q = xmlReq.CreateElement("QUERY");
			q.SetAttribute("DIALECT", "XPATH");
			q.AppendChild(xmlReq.CreateTextNode(xpathStatement));
			root.AppendChild(q);

			// reset DOM sink variables
			m_dym = "";
			m_history.Clear();
			m_type = TdbCclCommandType.Misc;
			m_affected = null;

			xmlTransaction(xmlReq, "QUERY_RES", this, this);
		}




		/// <summary>
		/// Internal callback method used to decode the XML
		/// </summary>
		public void sinkNode(XmlNode node, object arg) {
			string name = node.Name;
			if (name.Equals("COMMAND")) {
				if (node.ChildNodes.Count > 0 && node.FirstChild != null) {
					m_parsed = node.FirstChild.Value;

					// If we get a term list, we need to feed the command to the TermList object.
					if (m_type == TdbCclCommandType.TermList && m_terms != null) {
						m_terms.SetCommand(m_parsed);
					}
				}
			} else if (name.Equals("HISTORY")) {
				string type = ((XmlElement)node).GetAttribute("TYPE");
				// Any TYPE other than exactly "UPDATE", including a missing one, makes the command
				// a full history replacement.
				if (type.Length == 0 || !type.Equals("UPDATE")) {
					// regular history - or removed/bad history
					m_type = TdbCclCommandType.HistoryReplace;
				} else {
					m_type = TdbCclCommandType.HistoryUpdate;
				}

				// DETAIL children come back into this same method and are appended to m_history.
				DOMUtils.sinkChildren(node, this, null);
			} else if (name.Equals("BASE")) {
				m_base = ((XmlElement)node).GetAttribute("NAME");
			} else if (name.Equals("DETAIL")) {
				TdbHistoryDetail hist = new TdbHistoryDetail();
				hist.deserialize(node);
				m_history.Add(hist);
			} else if (name.Equals("TERMS")) {
				m_type = TdbCclCommandType.TermList;
				if (m_terms != null) {
					int termCount = DOMUtils.getIntegerAttr(node, "NR", 0);
					bool onDemand = DOMUtils.getBooleanAttr(node, "PAGED_DISPLAY", false);
					// The list is rebuilt on every TERMS node from the NR count and the server's
					// PAGED_DISPLAY flag, not from this command's own setting.
					m_terms.InitNewList(this.Session, -1, termCount, onDemand, 100, m_termListTimeout);
					DOMUtils.sinkChildren(node, m_terms, null);
				}
			} else if (name.Equals("THES_TERMS")) {
				m_type = TdbCclCommandType.TermTree;
				if (m_tree != null) {
					m_tree.Clear();

					// For on-demand term lists, we need to generate the
					// combined parent-child relationships.
					DOMUtils.sinkChildren(node, m_tree, null);
					m_tree.fixup();
				}
			} else if (name.Equals("WINDOW")) {
				m_type = TdbCclCommandType.Output;
				// Int32.Parse throws when the reply carries no ID or a non-numeric one, since
				// GetAttribute yields an empty string.
				int windowId = Int32.Parse(((XmlElement)node).GetAttribute("ID"));
				TdbKernelWindowType type = TdbKernelWindow.mapWindowNameToType(((XmlElement)node).GetAttribute("TYPE"));

				// A window type that was neither created in the constructor nor mapped gives null,
				// which the check below refuses.
				TdbKernelWindow affected;
				m_windows.TryGetValue(type, out affected);
				// Throwing here aborts the reply mid-parse; windows of type Undefined skip the ID
				// match, mapped windows must carry the ID they were mapped with.
				if (affected == null || (affected.Type != TdbKernelWindowType.Undefined && affected.Id != windowId)) {
					// ID checks only performed when kernel window type is MAPPED!
					throw new TdbException(-6);
				}

				m_affected = affected;
				// The window is cleared before it reads the new node, so output from an earlier
				// command never mixes with this reply.
				m_affected.Clear();
				m_affected.sinkNode(node, arg);
			} else if (name.Equals("DYM")) {
				if (node.ChildNodes.Count > 0 && node.FirstChild != null) {
					m_dym = node.FirstChild.Value;
				}
			} else if (name.Equals("THESAURUS")) {
				m_currentThesaurusName = ((XmlElement)node).GetAttribute("NAME");
				if (m_currentThesaurusName == null) {
					m_currentThesaurusName = "";
				}
				if (node.ChildNodes.Count > 0 && node.FirstChild != null) {
					m_currentThesaurusDef = node.FirstChild.Value;
				} else {
					// With no text child the definition falls back to the name, so it is never
					// left stale from an earlier reply.
					m_currentThesaurusDef = m_currentThesaurusName;
				}
			} else if (name.Equals("ABORT")) {
				m_type = TdbCclCommandType.Abort;
			}
		}
	}
}
