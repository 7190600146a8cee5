using System;
using System.Xml;

namespace TelraNo.Trip.Obsaria.Ccl
{
	/// <summary>
	/// Query history details.  TRIPsystem maintains a complex query history.
	/// Previous queries and statements are stored in a linked-list.  
	/// TRIPsystem 8.2 and later can identify query history updates because query history
	/// details can be deleted and replaced.  This command is helpful when using
	/// FINISH, UPDATE and DELETE commands.
	/// </summary>
	[CLSCompliant(true)]
	public class TdbHistoryDetail {
		private string m_base;
		private string m_order;
		private int m_search;
		private long m_recs;
		private long m_hits;

		/// <summary>
		/// Create a TdbHistoryDetail
		/// </summary>
		public TdbHistoryDetail() {
			m_search = 0;
			m_recs = 0;
			m_hits = 0;
			m_order = "";
			m_base = "";
		}

		/// <summary>
		/// current database for search statement
		/// </summary>
		public string Database { get { return m_base; } }

		/// <summary>
		/// parsed version of last CCL statement
		/// </summary>
		public string ParsedCommand { get { return m_order; } }

		/// <summary>
		/// search ID - 1..N
		/// </summary>
		public int SearchId { get { return m_search; } }

		/// <summary>
		/// number of records in query base at time of search
		/// Deprecated - use LongRecordCount instead.
		/// </summary>
		public int RecordCount { get { return m_recs > int.MaxValue ? int.MaxValue : (int)m_recs; } }

		/// <summary>
		/// number of records in query base at time of search
		/// </summary>
		public long LongRecordCount { get { return m_recs; } }

		/// <summary>
		/// number of hits this query resulted in
		/// Deprecated - use LongHitCount instead.
		/// </summary>
		public int HitCount { get { return m_hits > int.MaxValue ? int.MaxValue : (int)m_hits; } }

		/// <summary>
		/// number of hits this query resulted in
		/// </summary>
		public long LongHitCount { get { return m_hits; } }


		internal void deserialize(XmlNode node) {
			XmlElement n = (XmlElement)node;

			m_base = n.GetAttribute("BASE");
			string searchStr = n.GetAttribute("SEARCH");
			string recsStr = n.GetAttribute("RECS");
			string hitsStr = n.GetAttribute("HITS");

			// A missing attribute gives 0; a present but non-numeric one makes Parse throw,
			// leaving m_base already updated.
			m_search = searchStr.Length > 0 ? int.Parse(searchStr) : 0;
			m_recs   = recsStr.Length > 0 ? long.Parse(recsStr) : 0;
			m_hits   = hitsStr.Length > 0 ? long.Parse(hitsStr) : 0;

			// Only a text first child becomes the parsed command; otherwise m_order keeps its
			// previous value.
			XmlNode child = node.ChildNodes.Count > 0 ? node.FirstChild : null;
			if (child != null && child.NodeType == XmlNodeType.Text) {
				m_order = child.Value;
			}
		}
	}
}
