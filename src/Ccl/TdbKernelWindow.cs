using System;
using System.Text;

using System.Collections.Generic;
using System.Xml;

using TelraNo.Trip.Obsaria.Utils;
using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Ccl {
	[CLSCompliant(true)]
	public class TdbKernelWindow : TdbMessageProvider,DOMSink {
		private TdbKernelWindowType	m_type;
		private List<TdbHitPoint> m_hits;
		private List<string>	  m_lines;
		private bool			  m_top;
		private bool			  m_bottom;
		private bool			  m_scrolling;
		private bool			  m_focus;
		private bool			  m_created;
		private int				  m_id;
		private	bool			  m_nolfused;
		private String			  m_linebreak;
		
		public TdbKernelWindow(TdbSession session,TdbKernelWindowType type, int rows, int cols)
		: base(session,TdbInterfaceType.PHYSICAL) {
			this.m_hits = new List<TdbHitPoint>();
			this.m_lines = new List<string>();
			this.m_type = type;
			this.m_created = false;
			this.m_nolfused = false;
			this.m_linebreak = "\r\n";
			
			// An Undefined window sends no CREATE request and has no server id, so m_created stays
			// false.
			if (this.m_type != TdbKernelWindowType.Undefined) {
				XmlDocument winReq = DOMUtils.createRequest(session,"WINDOW_REQ");
				XmlElement req = winReq.DocumentElement;
				req.SetAttribute("OP","CREATE");
				req.SetAttribute("TYPE",mapWindowTypeToName(type));
				DOMUtils.setIntegerAttr(req,"ROWSZ",rows);
				DOMUtils.setIntegerAttr(req,"COLSZ",cols);
				this.xmlTransaction(winReq,"WINDOW_RES", this, this);
				this.m_created = true;
			}
		}

		public TdbKernelWindow(TdbSession session,TdbKernelWindowType type)
		: this(session,type,20,80) {}

		public TdbKernelWindow(TdbSession session)
		: this(session,TdbKernelWindowType.Undefined,20,80) {}

		public string Name {
			get { return mapWindowTypeToName(m_type); }
		}
		
		public TdbKernelWindowType Type {
			get { return this.m_type; }
		}
		
		public int Id {
			get { return this.m_id; }
		}
		
		public bool IsAtTop {
			get { return this.m_top;}
		}

		public bool IsAtBottom {
			get { return this.m_bottom;}
		}

		public bool IsScrolling {
			get { return this.m_scrolling;}
		}

		public bool IsFocus {
			get { return this.m_focus;}
		}

		public string LineBreak {
			get { return this.m_linebreak; }
			set { 
				// Null is stored as an empty string, so ToString can always append it.
				this.m_linebreak = value != null?value:""; 
			}
		}

		public IList<string> Lines {
			get { return this.m_lines.AsReadOnly(); }
		}

		public IList<TdbHitPoint> Hits {
			get { return this.m_hits.AsReadOnly(); }
		}

		public bool LinePlanned {
			get { return !m_nolfused; }
		}

		internal static TdbKernelWindowType mapWindowNameToType(string name) {
			if (name.Equals("SHOW"))	 	return TdbKernelWindowType.Show;
			if (name.Equals("EXPAND"))		return TdbKernelWindowType.Expand;
			if (name.Equals("DISPLAY")) 	return TdbKernelWindowType.Display;
			if (name.Equals("HISTORY"))	 	return TdbKernelWindowType.History;
			if (name.Equals("SYSINFO"))	 	return TdbKernelWindowType.SysInfo;
			if (name.Equals("PRLOC"))	 	return TdbKernelWindowType.PrintLocal;
			// Error -6 is thrown for any name outside the six known windows, including a lowercase
			// one.
			throw new TdbException(TdbError.INVALID_ARGUMENT);
		}

		internal static string mapWindowTypeToName(TdbKernelWindowType id) {
			if (id == TdbKernelWindowType.Show)		 	return "SHOW";
			if (id == TdbKernelWindowType.Expand)		return "EXPAND";
			if (id == TdbKernelWindowType.Display) 		return "DISPLAY";
			if (id == TdbKernelWindowType.History)	 	return "HISTORY";
			if (id == TdbKernelWindowType.SysInfo)	 	return "SYSINFO";
			if (id == TdbKernelWindowType.PrintLocal)	return "PRLOC";
			throw new TdbException(TdbError.INVALID_ARGUMENT);
		}

		public void Clear() {
			this.m_lines.Clear();
			this.m_hits.Clear();
			this.m_nolfused = false;
		}

		public void ScrollDown() {
			XmlDocument winReq = DOMUtils.createRequest(this.Session,"WINDOW_REQ");
			XmlElement req = winReq.DocumentElement;
			req.SetAttribute("OP","SCROLL");
			req.SetAttribute("TYPE",mapWindowTypeToName(m_type));
			DOMUtils.setIntegerAttr(req,"ID",m_id);
			// The old lines and hits are dropped before the request, because the reply appends the
			// new page to them.
			this.Clear();
			this.xmlTransaction(winReq,"WINDOW_RES", this, this);
		}

		public void ScrollUp() {
			XmlDocument winReq = DOMUtils.createRequest(this.Session,"WINDOW_REQ");
			XmlElement req = winReq.DocumentElement;
			req.SetAttribute("OP","SCROLL");
			req.SetAttribute("TYPE",mapWindowTypeToName(m_type));
			req.SetAttribute("COMMAND","_SCB");
			DOMUtils.setIntegerAttr(req,"ID",m_id);
			this.Clear();
			this.xmlTransaction(winReq,"WINDOW_RES", this, this);
		}

		public void ScrollNext() {
			XmlDocument winReq = DOMUtils.createRequest(this.Session,"WINDOW_REQ");
			XmlElement req = winReq.DocumentElement;
			req.SetAttribute("OP","SCROLL");
			req.SetAttribute("TYPE",mapWindowTypeToName(m_type));
			req.SetAttribute("COMMAND","_SCN");
			DOMUtils.setIntegerAttr(req,"ID",m_id);
			this.Clear();
			this.xmlTransaction(winReq,"WINDOW_RES", this, this);
		}

		public void ScrollPrevious() {
			XmlDocument winReq = DOMUtils.createRequest(this.Session,"WINDOW_REQ");
			XmlElement req = winReq.DocumentElement;
			req.SetAttribute("OP","SCROLL");
			req.SetAttribute("TYPE",mapWindowTypeToName(m_type));
			req.SetAttribute("COMMAND","_SCP");
			DOMUtils.setIntegerAttr(req,"ID",m_id);
			this.Clear();
			this.xmlTransaction(winReq,"WINDOW_RES", this, this);
		}

		public void Close() {
			// Only a window that was created on the server is deleted there. Local state is
			// cleared in every case.
			if (this.m_created) {
				XmlDocument winReq = DOMUtils.createRequest(this.Session,"WINDOW_REQ");
				XmlElement req = winReq.DocumentElement;
				req.SetAttribute("OP","DELETE");
				req.SetAttribute("TYPE",mapWindowTypeToName(m_type));
				DOMUtils.setIntegerAttr(req,"ID",m_id);
				this.xmlTransaction(winReq,"WINDOW_RES",this);
			}
			this.Clear();
		}
		
		private int getGdiCharacterSet() {
			switch (this.Session.CharacterSet) {
				case TdbCharacterSet.ISOLatin1: return 0;
				case TdbCharacterSet.ISOLatin2: return 238;
				case TdbCharacterSet.ISOLatin3: return 162;
				case TdbCharacterSet.GBK: return 134;
				case TdbCharacterSet.EUC: return 128;
				case TdbCharacterSet.ShiftJIS: return 128;
				default: return 0;
			}
		}
		
		/* special case for generating escaped chars in rtf */
		private void appendRtf(StringBuilder sb, string val, int start, int len) {
			int end = start+len;
			for (int i=start;i<end;i++) {
				char ch = val[i];
				// Backslash and braces are RTF syntax characters and have to be escaped to stay
				// literal text.
				if (ch == '\\' || ch == '{' || ch == '}') {
					sb.Append('\\').Append(ch);
				}
				else if (ch < 0x20 || (ch >= 128 && ch <= 255)) {
					sb.Append("\\'").Append(((int)ch).ToString("X2"));
				}
				else if (ch >= 0x100) {
					sb.Append("\\u").Append((short)ch).Append(' ');
				}
				else sb.Append(ch);
			}
		}

		public string RtfHeader(TdbKernelWindowFont normal,TdbKernelWindowFont hit) {
			// RTF font sizes are in half-points, so a Size of 10 is written as \fs20.
			string nf = (normal.Bold?"\\b":"")+(normal.Italic?"\\i":"")
				+(normal.Underline?"\\ul":"")+"\\f0"+"\\fs"+(normal.Size*2).ToString();
			StringBuilder sb = new StringBuilder();
			
			// The ANSI code page is taken from the local machine, not from the session.
			sb.Append("{"+"\\rtf1"+"\\ansi"+"\\ansicpg")
				.Append(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ANSICodePage).Append("\\uc0\\deff0");
			
			// Both fonts share the GDI charset that matches the session encoding. Unlisted
			// encodings fall back to 0.
			int charset = getGdiCharacterSet();
			
			/* font table */
			sb.Append("{"+"\\fonttbl")
				.Append("{\\f0").Append(normal.Proportional ? "\\froman":"\\fmodern")
				.Append("\\fcharset").Append(charset).Append("\\fprq1 ")
				.Append(normal.Family).Append(";}")
				.Append("{\\f1").Append(hit.Proportional ? "\\froman":"\\fmodern")
				.Append("\\fcharset")
				.Append(charset).Append("\\fprq1 ")
				.Append(hit.Family).Append(";}")
				.Append("}");
			
			/* color table */
			sb.Append("{"+"\\colortbl")
				.Append("\\red").Append(normal.Red)
				.Append("\\green").Append(normal.Green)
				.Append("\\blue").Append(normal.Blue).Append(";")
				.Append("\\red").Append(hit.Red)
				.Append("\\green").Append(hit.Green)
				.Append("\\blue").Append(hit.Blue).Append(";}");
			
			sb.Append("\\widoctrl"+"\\ftnbj"+" \\sectd"+"\\linex0"+"\\endnhere")
				.Append(" \\pard"+"\\plain");
			sb.Append(nf);
			
			return sb.ToString();
		}

		public string RtfFooter() {
			return "}";
		}

		/// <summary>
		/// Returns this KernelWindow as a RTF string. The resulting RTF string
		/// is a fully formatted rtf document that can be exported directly to
		/// RichTextBox components using RichTextBox.Rtf as well as saved as
		/// an .rtf file.
		/// </summary>
		public string ToRtfString(TdbKernelWindowFont normal,TdbKernelWindowFont hit) {
			// This produces a full document with its header and closing brace.
			return ToRtfString(normal, hit, true);
		}

		/// <summary>
		/// Returns this KernelWindow as a RTF string. The resulting RTF string
		/// is a fully formatted rtf document that can be exported directly to
		/// RichTextBox components using RichTextBox.Rtf as well as saved as
		/// an .rtf file.
		/// </summary>
		public string ToRtfString(TdbKernelWindowFont normal,TdbKernelWindowFont hit,bool headerAndFooter) {
			StringBuilder sb = new StringBuilder();
			String hf = (hit.Bold?"\\b":"")+(hit.Italic?"\\i":"")
				+(hit.Underline?"\\ul":"")+"\\f1"+"\\fs"+(hit.Size*2).ToString();
			
			// Without the header, the output is a fragment meant to go inside another RTF document
			// that already defines f1 and color 1.
			if (headerAndFooter) {
				sb.Append(this.RtfHeader(normal, hit));
			}
			
			int hitpos = 0;
			int hits = this.m_hits.Count;
			for (int i=0,m=this.m_lines.Count; i<m; i++) {
				string line = this.m_lines[i];
				// Only the first line, or every line when the server has not set NOLF, gets a
				// paragraph mark. The first line of a scrolling window that is not at the top
				// opens with \par so it does not join earlier text.
				if (i == 0 || !this.m_nolfused) {
					sb.Append(i>0?"\\par ":(this.m_scrolling?(this.m_top?" ":"\\par "):" "));
				}
				if (hitpos >= hits || this.m_hits[hitpos].Line != i) { // no hits for this line
					appendRtf(sb,line, 0, line.Length); 
				} 
				else { // we have at least one hit for this line
					TdbHitPoint hp = this.m_hits[hitpos];
					int pos = 0;
					do {
						// A hit starting before the end of the previous hit on the same line is
						// skipped, so overlapping hits never print text twice. The hit list is
						// read in order, so the server must send hits sorted by line and then by
						// start.
						if (hp.Start >= pos) { // to avoid double-hits
							appendRtf(sb,line, pos, hp.Start-pos);
							sb.Append("{")
							.Append(hf).Append("\\cf1").Append(" ");
							appendRtf(sb,line, hp.Start, hp.Length);
							sb.Append("}");
							pos = hp.Start+hp.Length;
						}
						hitpos++;
						if (hitpos >= hits) break;
						hp = this.m_hits[hitpos];
					} while (hp.Line == i);
					
					// When the last hit ends at or past the line's end, nothing is left to copy.
					// For example, a 10-character line with a hit at 6, length 4 ends at 10.
					if (pos >= line.Length) {
						continue; // new line
					} else {
						appendRtf(sb,line, pos, line.Length-pos);
					}
				}
			}
			
			if (headerAndFooter) {
				sb.Append(RtfFooter());
			}
			return sb.ToString();
		}

		/// <summary>
		/// Creates a formatted string that is suitable for frontend use.
		/// This method can be used to escape all hits in the current kernel window.
		/// </summary>
		/// <param name="before">A String containing only the format string for pre-hits. No other text other than the fromat string will be added after the hit.</param>
		/// <param name="after">A String containing only the format string for after the hit. In most cases this will contain the reset format</param>
		/// <param name="linebreak">The text put between lines, or null to use CR LF unless the lines run on.</param>
		public string ToFormattedString(string before,string after,string linebreak) {
			if (before == null || after == null) throw new TdbException(TdbError.INVALID_ARGUMENT);

			StringBuilder sb = new StringBuilder();
			
			int hitpos = 0;
			int hits = this.m_hits.Count;
			for (int i=0,m=this.m_lines.Count; i<m; i++) {
				string line = this.m_lines[i];
				if (i > 0) {
					if (linebreak == null) {
						// With a null linebreak, lines are joined with CR LF. When NOLF is set
						// they are joined with nothing, because the server split one run of text.
						if (!m_nolfused) sb.Append('\r').Append('\n');
					} else {
						sb.Append(linebreak);
					}
				}

				if (hitpos >= hits || this.m_hits[hitpos].Line != i) { // no hits for this line
					sb.Append(line);
				} 
				else { // we have at least one hit for this line
					TdbHitPoint hp = this.m_hits[hitpos];
					int pos = 0;
					do {
						// Overlapping hits are skipped here in the same way as in the RTF output.
						// Substring throws if a hit runs past the end of its line.
						if (hp.Start >= pos) { // to avoid double-hits
							sb.Append(line.Substring(pos,hp.Start-pos));
							sb.Append(before);
							sb.Append(line.Substring(hp.Start,hp.Length));
							sb.Append(after);
							pos = hp.Start+hp.Length;
						}
						hitpos++;
						if (hitpos >= hits) break;
						hp = this.m_hits[hitpos];
					} while (hp.Line == i);
					
					if (pos >= line.Length) {
						continue; // new line
					} else {
						sb.Append(line.Substring(pos,line.Length-pos));
					}
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Returns this kernelwindow as a properly linebreaked string.
		/// </summary>
		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			for (int i=0;i<this.m_lines.Count;i++) {
				sb.Append(this.m_lines[i]);
				// The break is added after every line, including the last, unless NOLF is set.
				if (!this.m_nolfused) sb.Append(this.m_linebreak);
			}
			
			return sb.ToString();
		}
		
		public void sinkNode(XmlNode node, object arg) {
			XmlElement elem = (XmlElement)node;
			string name = node.Name;
			// An L element with no children, or whose first child is not text, adds an empty line.
			// This keeps hit line numbers aligned.
			if (name.Equals("L")) {
				XmlNode dat = node.FirstChild;
				if (dat != null && dat.NodeType == XmlNodeType.Text) {
					string b64val = this.Session.Base64.decodeText(dat.Value);
					this.m_lines.Add(b64val);
				} else {
					this.m_lines.Add("");
				}
			}
			else if (name.Equals("WINDOW")) {
				string id = elem.GetAttribute("ID");
				string type = elem.GetAttribute("TYPE");
				string top = elem.GetAttribute("TOP");
				string bottom = elem.GetAttribute("BOTTOM");
				string scrolling = elem.GetAttribute("SCROLLING");
				string focus = elem.GetAttribute("FOCUS");
				string nolf = elem.GetAttribute("NOLF");
				if (id.Length > 0) this.m_id = int.Parse(id);
				if (type.Length > 0) this.m_type =  mapWindowNameToType(type);
				this.m_top = top.Equals("T");
				this.m_bottom = bottom.Equals("T");
				this.m_scrolling = scrolling.Equals("T");
				this.m_focus = focus.Equals("T");
				// NOLF means the lines run on, so no break is placed between them. GetAttribute
				// returns an empty string, not null, when the attribute is absent, so a missing
				// NOLF reads as false.
				this.m_nolfused = nolf != null && nolf.Equals("T");
				// Child L and HIT elements are fed back into this method, so lines and hits build
				// up until Clear.
				DOMUtils.sinkChildren(node,this,null);
			}
			else if (name.Equals("HIT")) {
				string line = elem.GetAttribute("LINE");
				string start = elem.GetAttribute("START");
				string length = elem.GetAttribute("LENGTH");
				// A HIT missing any of its three attributes is ignored. A present but non-numeric
				// value makes int.Parse throw.
				if (line.Length > 0 && start.Length > 0 && length.Length > 0) {
					this.m_hits.Add(new TdbHitPoint(int.Parse(line),int.Parse(start),int.Parse(length)));
				}
			}
		}
      
	}
}
