/*
 * Builds one tree entry from XML. sinkNode is first called with a null arg on the top elements CT,
 * BT, NT, RT, UF and COMMENT. For each of the first five it passes the element to
 * DOMUtils.sinkChildren with a numeric tag, and the P and PN branches below read that tag back as
 * arg. Tag 5 (CT) sets the term and normalized term, and tags 1, 2 and 3 (BT, NT, RT) collect
 * parent, child and related term strings. Tag 4 (UF) collects synonyms. sinkNode fills only
 * strings and never touches the Parents, Children or Relations entry lists.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Ccl
{
  [CLSCompliant(true)]
  public class TdbTreeEntry : DOMSink
  {
    internal int m_level = 0;
    public int Level { get { return m_level; } set { m_level = value; } }

    internal string  m_term = "";
    public string Term { get { return m_term; } }

    internal string  m_norm = "";
    public string NormalizedTerm { get { return m_norm; } }

    internal List<TdbTreeEntry>  m_parents = new List<TdbTreeEntry>();
    public bool HasParents { get { return m_parents.Count > 0; }}
    /// <summary>
    /// This is a read-only wrapper over the live list, so callers see later additions but cannot
    /// add anything themselves.
    /// </summary>
    public IList<TdbTreeEntry> Parents { get { return m_parents.AsReadOnly(); } }

    public IList<string> ParentTerms { get { return m_bt.AsReadOnly(); } }

    internal List<TdbTreeEntry>  m_children = new List<TdbTreeEntry>();
    public bool HasChildren { get { return m_children.Count > 0; }}
    public IList<TdbTreeEntry> Children { get { return m_children.AsReadOnly(); } }

    public IList<string> ChildTerms { get { return m_nt.AsReadOnly(); } }

    internal List<TdbTreeEntry>  m_relations = new List<TdbTreeEntry>();
    public bool HasRelations { get { return m_relations.Count > 0; }}
    public IList<TdbTreeEntry> Relations { get { return m_relations.AsReadOnly(); } }

    public IList<string> RelatedTerms { get { return m_rt.AsReadOnly(); } }

    internal List<string> m_synonyms = new List<string>();
    public bool HasSynonyms { get { return m_synonyms.Count > 0; } }
    public IList<string> Synonyms { get { return m_synonyms.AsReadOnly(); } }

    internal string  m_comment = "";
    public string Comment { get { return m_comment; } }

    internal List<string> m_bt = new List<string>();
    internal List<string> m_nt = new List<string>();
    internal List<string> m_rt = new List<string>();

    public void sinkNode(XmlNode node, object arg)
    {
      string name = node.Name;
      // A non-null arg must be a boxed int holding the group tag, or this cast throws.
      int parent_index = (arg != null) ? (int)arg : -1;

      if (arg == null) {
        if (name.Equals("CT")) {
          DOMUtils.sinkChildren(node, this, 5);
          return;
        }
        if (name.Equals("BT")) {
          DOMUtils.sinkChildren(node, this, 1);
          return;
        }
        if (name.Equals("NT")) {
          DOMUtils.sinkChildren(node, this, 2);
          return;
        }
        if (name.Equals("RT")) {
          DOMUtils.sinkChildren(node, this, 3);
          return;
        }
        if (name.Equals("UF")) {
          DOMUtils.sinkChildren(node, this, 4);
          return;
        }
        // An empty COMMENT element is skipped because it has no first child to read.
        if (name.Equals("COMMENT") && node.ChildNodes.Count > 0) {
          /* XML text */
          m_comment = node.FirstChild.Value;
          return;
        }
      }
      else {
        // For example, P text under CT (tag 5) becomes Term, while under UF (tag 4) it is appended
        // to Synonyms. A second P under CT overwrites the first.
        if (name.Equals("P")) {
          if (parent_index == 4) {
            m_synonyms.Add( node.FirstChild.Value );
            return;
          }
          if (parent_index == 5) {
            m_term = node.FirstChild.Value;
            return;
          }
        }
        // PN text is appended under BT, NT or RT, so duplicates are kept, and under CT it sets
        // NormalizedTerm. Any other element name or tag is ignored.
        if (name.Equals("PN")) {
          if (parent_index == 1) {
            m_bt.Add( node.FirstChild.Value );
            return;
          }
          if (parent_index == 2) {
            m_nt.Add( node.FirstChild.Value );
            return;
          }
          if (parent_index == 3) {
            m_rt.Add( node.FirstChild.Value );
            return;
          }
          if (parent_index == 5) {
            m_norm = node.FirstChild.Value;
            return;
          }
        }
      }
    }
  }
}
