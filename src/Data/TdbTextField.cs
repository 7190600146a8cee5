using System;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Utils;
using System.Runtime.CompilerServices;

namespace TelraNo.Trip.Obsaria.Data {
    /// <summary>
	/// The tiJdbTextField provides the base functionality for handling
	/// text metadata. ITPsystem differentiates between text metadata and ordinary string data as this
	/// frees ITPsystem from string conversions(serialization)regarding the text data. Also,
	/// when communicating with ITPsystem tiJdbTextData is sent in raw XML format(to allow for
	/// formatting). Common string data(tiJdbStringData) are Base64 encoded before sent to
	/// ITPsystem/MS SQL.
	/// </summary>
    [CLSCompliant(true)]
    public class TdbTextField : TdbField, DOMSink {
        private TdbFieldTemplate m_template;      //Template
        private TdbComponent m_parent;            //Owner
        private List<string> m_orig;        //Original(formatted) text
	    private List<string> m_text;        //Type text
        private string m_value;
        private TdbSession m_session;             //The rpc session or null if internal
        private int m_fieldSize;                  //Size of field
        private bool m_formattedValue;            //True if this field contains formatted data
        private bool m_partial;                   //True if only partial text was delivered
        private bool m_changed;                   //True if the field has been changed
        private TdbTextExtractionInfo m_textExtractInfo;  //Text extract info

        //Construction/destruction

        //tiJdbTextField constructor. Used for new fields.
        public TdbTextField(TdbFieldTemplate tmpl) {
            m_template = tmpl;
            m_orig = new List<string>();
            m_text = new List<string>();
            m_value = null;
            m_fieldSize = 0;
            // Formatted-value fields are read-only: every mutator except the Text setter and the
            // indexer setter throws when this is set.
            m_formattedValue = tmpl != null && tmpl.FetchType == TdbFieldFetchType.FormattedValue;
        }

        //Internal constructor. Used when parsing response wrt database definitions.
        internal TdbTextField(TdbSession session, TdbFieldTemplate tmpl, int size) {
            m_session = session;
            m_template = tmpl;
            m_orig = new List<string>();
            m_text = new List<string>();
            m_value = null;
            m_fieldSize = size;
            m_formattedValue = tmpl != null && tmpl.FetchType == TdbFieldFetchType.FormattedValue;
        }

        //tiJdbTextField constructor. Used to create new field easily.
        public TdbTextField(string name)
            : this(new TdbFieldTemplate(name)) {
        }



        //Gets and sets

        /// <summary>
        /// Gets the parent TdbSession of this TdbTextField.
        /// </summary>
        internal TdbSession Session {
            get{return m_session;}
        }

        /// <summary>
        /// Gets the original values of this TdbTextField.
        /// </summary>
        public IList<string> OriginalValues {
            get{return m_orig.AsReadOnly();}
        }

        /// <summary>
        /// Gets the values of this TdbTextField.
        /// </summary>
        public IList<string> Values {
            get{
                // The field is in one of two modes: a single whole-text value (m_value != null),
                // or a paragraph list. While m_value is set the paragraph list is ignored and
                // paragraph mutators throw.
                return m_value != null ? (new List<string> {m_value}.AsReadOnly() as IList<string>) : (m_text.AsReadOnly() as IList<string>);
            }           
        }
        
        /// <summary>
        /// Gets the value count of this TdbTextField.
        /// </summary>
        public int ValueCount {
            get{return m_value != null ? 1 : m_text.Count;}
        }

        /// <summary>
        /// Gets the field size of this TdbTextField.
        /// </summary>
        public int FieldSize {
            get{return m_fieldSize;}
        }

        /// <summary>
        /// Gets or sets the Text of this TdbTextField.
        /// </summary>        
        public string Text {
            get
            {
                if (m_value != null) {
                    return m_value;
                } else {
                    StringBuilder sb = new StringBuilder();
                    foreach (string s in m_text) {
                        if(sb.Length>0) {
                            // Paragraphs are joined with a blank line; for example ["a","b"] gives
                            // "a\r\n\r\nb".
                            sb.Append("\r\n\r\n");
                        }
                        sb.Append(s);
                    }
                    return sb.ToString();
                }
            }
            set
            {
                m_text.Clear();
                // Unlike SetText, this bypasses the formatted read-only check.
                m_value = value;
                calculateFieldSize(false);
                SetChanged(true);
            }
        }

        /// <summary>
        /// Gets the TdbComponent of this TdbTextField.
        /// </summary>
        public TdbComponent OwnerComponent {
            get{return m_parent;}
            set{m_parent = value;}
        }

        /// <summary>
        ///  Gets or sets a value in this TdbTextField.
        /// </summary>
        public string this[int index] {
            get {
                // In single-value mode every index returns the whole text.
                return m_value ?? GetValue(index);
            }
            set {
                if (index < 0 || m_value != null) {
                    throw new TdbException(TdbError.INVALID_ARGUMENT);
                }
                // Missing paragraphs are padded with empty strings, so setting index 3 on an empty
                // field yields 4 paragraphs. This setter does not check the formatted flag.
                while (index >= m_text.Count) {
                    m_text.Add("");
                }
                m_text[index] = value;
                calculateFieldSize(false);
                SetChanged(true);
            }
        }

        /// <summary>
        /// Gets the name of this TdbTextField.
        /// For the 'family id', 'family pattern' and 'replication group', the value of Name can be:
        /// FAMILY_ID, FAMILY_PATTERN, REPLICATION_GROUP.
        /// </summary>
        public string Name { 
            get { return m_template.Name; }
        }

        /// <summary>
        /// Gets the type of this TdbTextField.
        /// </summary>
        public TdbFieldType Type 
        {
            get { return TdbFieldType.TextField; } 
        }

        /// <summary>
		/// Gets a flag indicating whether the content has been formatted.
		/// </summary>
        public bool Formatted 
		{
			get {return m_formattedValue;}
		}

        /// <summary>
        /// Gets the TdbTextExtractionInfo of this TdbTextField.
        /// </summary>
        public TdbTextExtractionInfo TextExtractionInfo 
		{
			get 
			{
                if (m_textExtractInfo == null) {
                    m_textExtractInfo = new TdbTextExtractionInfo(this);
                }
				return m_textExtractInfo;
			}
        }

        /// <summary>
        /// Gets a flag that indicates whether the text in this TdbTextField has been partially fetched.
        /// </summary>
        public bool Partial 
		{
			get { return m_partial; }
		}

        /// <summary>
        /// Gets a flag that indicates whether the value has been changed after it was fetched,or if text extract will be performed.
        /// </summary>
        public bool Changed 
		{
			// Any field with extraction enabled counts as changed, even when its text was never
			// touched.
			get { return m_changed || (m_textExtractInfo != null && m_textExtractInfo.ExtractText); }
        }



        /// <summary>
		/// Removes the stored string
		/// </summary>
		public void Clear()
		{
			// The field is marked changed only when it actually held content; clearing an empty
			// field keeps the previous flag.
			if ((m_text != null && m_text.Count > 0) || (m_value != null && m_value.Length > 0))
			{
				SetChanged(true);
			}
            m_text.Clear();
            m_value = null;
            m_fieldSize = 0;
            m_partial = false;
        }

        /// <summary>
        /// Gets a value in this TdbTextField.
        /// </summary>
        public string GetValue(int index) {
            if (m_value != null) {
                return m_value;
            }
            if (index < 0 || index >= m_text.Count) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            return m_text[index];
        }

        /// <summary>
        /// Sets a value in this TdbTextField.
        /// </summary>
        public void SetValue(int index, string val) {
            if(m_formattedValue) {
                throw new TdbException(TdbError.UNSUPPORTED, "Formatted fields are read-only");
            }
            if (index < 0 || index >= m_text.Count || m_value != null) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            m_text[index] = val;
            calculateFieldSize(false);
            SetChanged(true);
        }

        /// <summary>
        /// Appends a value in this TdbTextField.
        /// </summary>
        public void AppendValue(string val) {
            if(m_formattedValue) {
                throw new TdbException(TdbError.UNSUPPORTED, "Formatted fields are read-only");
            }

            if (m_value != null) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }

            m_text.Add(val);
            calculateFieldSize(false);
            SetChanged(true);
        }

        /// <summary>
        /// Appends values in this TdbTextField.
        /// </summary>
        public void AppendValues(IEnumerable<string> values) {
            if(m_formattedValue) {
                throw new TdbException(TdbError.UNSUPPORTED, "Formatted fields are read-only");
            }
            if (m_value != null) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            if(values == null) {
                throw new TdbException(TdbError.INVALID_ARGUMENT, "NULL value collection specified.");
            }
            m_text.AddRange(values);
            calculateFieldSize(false);
            SetChanged(true);
        }

        /// <summary>
        /// Inserts a value in this TdbTextField.
        /// </summary>
        public void InsertValue(int index, string val) {
            if(m_formattedValue) {
                throw new TdbException(TdbError.UNSUPPORTED, "Formatted fields are read-only");
            }
            if (m_value != null) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            // index == Count is allowed and appends.
            if(index < 0 || index > m_text.Count) {
                throw new TdbException(TdbError.INVALID_ARGUMENT, "Paragraph index is out of bounds.");
            }

            m_text.Insert(index,val);
            calculateFieldSize(false);
            SetChanged(true);
        }

        /// <summary>
        /// Inserts values in this TdbTextField.
        /// </summary>
        public void InsertValues(int index, IEnumerable<string> values) {
            if(m_formattedValue) {
                throw new TdbException(TdbError.UNSUPPORTED, "Formatted fields are read-only");
            }
            if (m_value != null) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            if(values == null) {
                throw new TdbException(TdbError.INVALID_ARGUMENT, "NULL value collection specified.");
            }

            // Unlike InsertValue, the index is not range-checked here; a bad index surfaces as the
            // List exception rather than TdbException.
            m_text.InsertRange(index,values);
            calculateFieldSize(false);
            SetChanged(true);
        }

        /// <summary>
        /// Removes a value in this TdbTextField.
        /// </summary>
        public void RemoveValue(int index) {
            if(m_formattedValue) {
                throw new TdbException(TdbError.UNSUPPORTED, "Formatted fields are read-only");
            }
            if (m_value != null) {
                throw new TdbException(TdbError.INVALID_ARGUMENT);
            }
            if (index < 0 || index >= m_text.Count) {
                throw new TdbException(TdbError.INVALID_ARGUMENT, "Paragraph index is out of bounds.");
            }
            m_text.RemoveAt(index);
            calculateFieldSize(false);
            SetChanged(true);
        }

        /// <summary>
        /// Sets the text of this TdbTextField.
        /// </summary>
        public void SetText(string val) {
            if(m_formattedValue) {
                throw new TdbException(TdbError.UNSUPPORTED, "Formatted fields are read-only");
            }
            m_text.Clear();
            m_value = val;
            calculateFieldSize(false);
            SetChanged(true);
        }

        /// <summary>
        /// Appends text to this TdbTextField.
        /// </summary>
        public void AppendText(string val) {
            if(m_formattedValue) {
                throw new TdbException(TdbError.UNSUPPORTED, "Formatted fields are read-only");
            }
            // Any paragraphs are discarded and the field switches to single-value mode; the old
            // paragraphs are not concatenated first.
            m_text.Clear();
            if (m_value == null) {
                m_value = val;
            } else {
                m_value += val;
            }
            calculateFieldSize(false);
            SetChanged(true);
        }
        

        //Utility implementation
        
        /// <summary>
        /// Serializes this tdbTextField for creation/update.
        /// </summary>
        public XmlElement serialize(TdbSession session, XmlDocument req, bool update) {
            if (m_session == null && session != null) {
                m_session = session;
            }

			// Formatted fields are never sent back to the server.
			if (m_template.FetchType == TdbFieldFetchType.FormattedValue)
			{
				return null;
			}
            XmlElement el = FieldUtils.CreateField(req, m_template, update);
            // When server-side extraction is on, the extraction payload replaces the paragraphs,
            // so the field's text is not sent.
            if (m_textExtractInfo != null && TextExtractionInfo.ExtractText && !TextExtractionInfo.ClientSide) {
                el.AppendChild(m_textExtractInfo.serialize(session, req, update));
                if (m_session != null && m_session.SupportsFeature(TdbTripFeature.StreamingUpload)) {
                    el.SetAttribute("CALLBACK", "T");
                }
			} else if (m_value != null) {
                el.AppendChild(FieldUtils.CreateParagraph(req, m_value, update));
            } else {
                foreach(string s in m_text) {
                    el.AppendChild(FieldUtils.CreateParagraph(req, s, update));
                }
            }
            return el;
        }

        public void sinkNode(XmlNode node, object arg) {
            if (node.Name.Equals("P")) {
                // PARTIAL only ever sets the flag; later paragraphs without it do not reset it.
                if(DOMUtils.getBooleanAttr(node, "PARTIAL", false)) {
                    m_partial = true;
                }
                bool differs;
                string origText = FieldUtils.TextValue(m_template, node, true, out differs);
                m_orig.Add(origText);
                // When the original reading differs from the plain one, the display text is read
                // again in non-original form, so m_orig and m_text differ for that paragraph.
                if(differs) {
                    //Only as formatted wrt requested orig
                    m_text.Add(FieldUtils.TextValue(m_template, node, false, out differs));
                } else {
                    // Add orig as text
                    m_text.Add(origText);
                }
            }
        }


        /// <summary>
        /// Gets the text in this TdbTexttField.
        /// </summary>
        public override string ToString() {
            // The original fetched text is used here, not edits made later, unlike the Text
            // property.
            StringBuilder sb = new StringBuilder();
            foreach(string s in m_orig) {
                if(sb.Length>0) {
                    sb.Append("\r\n\r\n");
                }
                sb.Append(s);
            }
            return sb.ToString();
        }

        internal void calculateFieldSize(bool orig) {
            // FieldSize counts characters only; paragraph separators are not included.
            if (orig && m_orig != null) {
                int origsize = 0;
                for (int i = 0; i < m_orig.Count; i++) {
                    origsize += m_orig[i].Length;
                }
                m_fieldSize = origsize;
            } else {
                if (m_value != null) {
                    m_fieldSize = m_value.Length;
                } else {
                    int size = 0;
                    for (int i = 0; i < m_text.Count; i++) {
                        size += m_text[i].Length;
                    }
                    m_fieldSize = size;
                }
            }
        }

        

        internal void SetChanged(bool changed) {
            // As for structured fields, a commit makes the current text the original.
            if (m_changed && !changed) m_orig = new List<string>(Values);
            m_changed = changed;
        }

        /// <summary>
        /// This explicit interface member calls object.GetType on the instance, so it returns the
        /// runtime type.
        /// </summary>
        Type TdbField.GetType() {
            return this.GetType();
        }
    }
}
