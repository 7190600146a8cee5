/*
 * Plain mutable holder of the font settings that the kernel window's RTF output reads: Family and
 * Proportional go into the font table, Red, Green and Blue into the color table, and Bold, Italic,
 * Underline and Size into the character formatting.
 */
using System;

namespace TelraNo.Trip.Obsaria.Ccl {
	/// <summary>
	/// Font used for RTF output.
	/// </summary>
	[CLSCompliant(true)]
	public class TdbKernelWindowFont {
		private string			m_name;
		private bool			m_prop;
		private bool			m_bold;
		private bool			m_italic;
		private bool			m_under;
		private int				m_size;
		private byte			m_red,m_green,m_blue;

		/// <summary>
		/// Defaults to a 10-point, non-proportional, unstyled Lucida Console in black.
		/// </summary>
		public TdbKernelWindowFont() {
			this.m_name = "Lucida Console";
			this.m_size = 10;
			this.m_bold = this.m_prop = this.m_italic = this.m_under = false;
			this.m_red = this.m_green = this.m_blue = 0;
		}

		public string Family {
			get { return this.m_name; }
			set { this.m_name = value; }
		}

		/// <summary>
		/// Taken as points; RTF output writes it doubled into \fs, which counts half-points, so 10
		/// becomes \fs20.
		/// </summary>
		public int Size {
			get { return this.m_size; }
			set { this.m_size = value; }
		}

		public bool Proportional {
			get { return this.m_prop; }
			set { this.m_prop = value; }
		}

		public bool Bold {
			get { return this.m_bold; }
			set { this.m_bold = value; }
		}

		public bool Italic {
			get { return this.m_italic; }
			set { this.m_italic = value; }
		}

		public bool Underline {
			get { return this.m_under; }
			set { this.m_under = value; }
		}

		public byte Red {
			get { return this.m_red; }
			set { this.m_red = value; }
		}

		public byte Green {
			get { return this.m_green; }
			set { this.m_green = value; }
		}

		public byte Blue {
			get { return this.m_blue; }
			set { this.m_blue = value; }
		}
	}
}
