/*
 * Pairs a term string with its record count and, when built through the internal constructors, a
 * baseline count; both counts are held as long, and the int views clamp at int.MaxValue.
 */
using System;

namespace TelraNo.Trip.Obsaria.Ccl {
	[CLSCompliant(true)]
	public class TdbTerm {
		private string		m_term;
		private long		m_recs;
		/// <summary>
		/// Only the internal constructors set this; the public ones leave the baseline at 0 and
		/// invalid, so check IsBaselineValid before trusting BaselineCount.
		/// </summary>
		private bool		m_hasBaseline;
		private long		m_baselineCount;

		public TdbTerm(string term, int recs) {
			this.m_term = term;
			this.m_recs = recs;
			this.m_hasBaseline = false;
			this.m_baselineCount = 0;
		}

		public TdbTerm(String term, long recs) {
			this.m_term = term;
			this.m_recs = recs;
			this.m_hasBaseline = false;
			this.m_baselineCount = 0;
		}

		internal TdbTerm(string term, int recs, int baselineCount) {
			this.m_term = term;
			this.m_recs = recs;
			this.m_hasBaseline = true;
			this.m_baselineCount = baselineCount;
		}

		internal TdbTerm(String term, long recs, long baselineCount) {
			this.m_term = term;
			this.m_recs = recs;
			this.m_hasBaseline = true;
			this.m_baselineCount = baselineCount;
		}

		public string Term {
			get { return this.m_term; }
		}
		
		/// <summary>
		/// Clamps rather than truncates: a count of 3,000,000,000 reads as 2,147,483,647, while
		/// LongRecordCount keeps the full value.
		/// </summary>
		public int RecordCount {
			get { return this.m_recs > int.MaxValue ? int.MaxValue:(int)this.m_recs;}
		}

		public long LongRecordCount {
			get { return this.m_recs; }
		}

		public int BaselineCount {
			get { return this.m_baselineCount > int.MaxValue? int.MaxValue: (int)this.m_baselineCount;}
		}

		public long LongBaselineCount {
			get { return this.m_baselineCount; }
		}

		public bool IsBaselineValid {
			get { return this.m_hasBaseline; }
		}
	}
}
