using System;

namespace TelraNo.Trip.Obsaria.Ccl
{
	/// <summary> 
	/// A hit point is a container for a row/column hit location.  
	/// </summary>
	[CLSCompliant(true)]
	public class TdbHitPoint
	{

		private int m_line;
		private int m_start;
		private int m_len;

		/// <summary> 
		/// Construct not-ready start point
		/// </summary>
		public TdbHitPoint(int line, int start, int len)	{
			m_line = line;
			m_start = start;
			m_len = len;
		}

		/// <summary>
		///  line (or row)
		/// </summary>
		public int Line {
			get { return m_line; }
		}


		/// <summary>
		///  line start in code points
		/// </summary>
		public int Start {
			get { return m_start; }
		}


		/// <summary>
		///  Number of code points of image
		/// </summary>
		public int Length {
			get { return m_len; }
		}
	}
}
