/*
 * Holds a database's indexing rules in one map from element name to text: six text rules, and four
 * flags stored as the True or False constant. Setters go through set, which stores null as empty
 * and marks the rules dirty. sinkNode fills the map from a reply, and serialize writes every entry
 * as a field of one INDEXING element appended to the given root.
 */
namespace TelraNo.Trip.Obsaria.Database {
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using TelraNo.Trip.Obsaria.Utils;

    /// <summary>
    /// The indexing rules of a database (the INDEXING element): how sentences and paragraphs
    /// are told apart and which characters are ignored.
    /// </summary>
    [CLSCompliant(true)]
    public class TdbTextSeparators : DOMSink {
        /// <summary>
        /// Index order matters: each text property reads and writes its fixed slot here.
        /// </summary>
        private static readonly string[] s_texts = {
            XpiNames.DatabaseSentenceBeginSpec, XpiNames.DatabaseSentenceSeparatorSpec,
            XpiNames.DatabaseParagraphSeparatorSpec, XpiNames.DatabaseSentenceEndCharacters,
            XpiNames.DatabaseSentenceBeginCharacters, XpiNames.DatabaseIgnoreCharacters };
        /// <summary>
        /// flag(index) and the flag properties use these same positions.
        /// </summary>
        private static readonly string[] s_flags = {
            XpiNames.DatabaseSentenceCheckRequired, XpiNames.DatabaseParagraphCheckRequired,
            XpiNames.DatabaseSentenceEndRequired, XpiNames.DatabaseSentenceBeginRequired };

        /// <summary>
        /// After Clear every name in both lists is a key, and the getters index the map directly.
        /// </summary>
        private Dictionary<string, string> m_values = new Dictionary<string, string>();
        /// <summary>
        /// Set by the setters and CopyFrom, cleared by Clear, and read through Dirty.
        /// </summary>
        private bool m_dirty;

        public TdbTextSeparators() {
            Clear();
        }

        public TdbTextSeparators(TdbTextSeparators src) {
            m_values = new Dictionary<string, string>(src.m_values);
            // Unlike CopyFrom, which always marks the rules dirty, the copy keeps the source's
            // dirty state.
            m_dirty = src.m_dirty;
        }

        public string SentenceBeginSpec { get { return m_values[s_texts[0]]; } set { set(s_texts[0], value); } }
        public string SentenceSeparatorSpec { get { return m_values[s_texts[1]]; } set { set(s_texts[1], value); } }
        public string ParagraphSeparatorSpec { get { return m_values[s_texts[2]]; } set { set(s_texts[2], value); } }
        public string SentenceEndCharacters { get { return m_values[s_texts[3]]; } set { set(s_texts[3], value); } }
        public string SentenceBeginCharacters { get { return m_values[s_texts[4]]; } set { set(s_texts[4], value); } }
        public string IgnoreCharacters { get { return m_values[s_texts[5]]; } set { set(s_texts[5], value); } }
        /// <summary>
        /// Reads true only when the stored text equals XpiNames.True exactly; empty or any other
        /// text reads false.
        /// </summary>
        public bool SentenceCheckRequired { get { return flag(0); } set { set(s_flags[0], value ? XpiNames.True : XpiNames.False); } }
        public bool ParagraphCheckRequired { get { return flag(1); } set { set(s_flags[1], value ? XpiNames.True : XpiNames.False); } }
        public bool SentenceEndRequired { get { return flag(2); } set { set(s_flags[2], value ? XpiNames.True : XpiNames.False); } }
        public bool SentenceBeginRequired { get { return flag(3); } set { set(s_flags[3], value ? XpiNames.True : XpiNames.False); } }

        /// <summary>
        /// Takes the rules of <paramref name="src"/>; they are sent with the next Put.
        /// </summary>
        public void CopyFrom(TdbTextSeparators src) {
            m_values = new Dictionary<string, string>(src.m_values);
            m_dirty = true;
        }

        public void Clear() {
            // Clear runs in the default constructor, so the map holds every key from the start,
            // all texts empty and all flags False.
            foreach (string name in s_texts) m_values[name] = "";
            foreach (string name in s_flags) m_values[name] = XpiNames.False;
            m_dirty = false;
        }

        internal bool Dirty {
            get { return m_dirty; }
        }

        internal void serialize(XmlElement root) {
            XmlElement indexing = root.OwnerDocument.CreateElement(XpiNames.DatabaseIndexingProperties);
            // Fields come out in the map's enumeration order, one per key.
            foreach (KeyValuePair<string, string> value in m_values) DOMUtils.appendField(indexing, value.Key, value.Value);
            root.AppendChild(indexing);
        }

        public void sinkNode(XmlNode node, object arg) {
            // Names not already in the map are skipped, so a reply never adds keys; reading does
            // not mark the rules dirty.
            if (m_values.ContainsKey(node.Name)) m_values[node.Name] = DOMUtils.getField(node);
        }

        private bool flag(int index) {
            return m_values[s_flags[index]] == XpiNames.True;
        }

        private void set(string name, string value) {
            m_values[name] = value ?? "";
            m_dirty = true;
        }
    }
}
