/*
 * Collects the TERM nodes of a reply through sinkNode as entries in arrival order, and fixup then
 * joins them by looking up each entry's BT, NT and RT names among the entries and linking both
 * ends. The links are only complete if fixup runs after every node has been sunk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Ccl
{
  /// <summary>
  /// The thesaurus terms of a reply, in the server's order, joined to their broader, narrower and
  /// related terms where those are in the tree too.
  /// </summary>
  [CLSCompliant(true)]
  public class TdbTermTree : DOMSink, IEnumerable<TdbTreeEntry>
  {
    private List<TdbTreeEntry> m_entries = new List<TdbTreeEntry>();

    public int Count { get { return m_entries.Count; } }

    public TdbTreeEntry this[int index] { get { return m_entries[index]; } }

    public void Clear()
    {
      m_entries.Clear();
    }

    public void sinkNode(XmlNode node, object arg)
    {
      // Other nodes are ignored, and a TERM without LEVEL gets level 0.
      if (!node.Name.Equals("TERM")) return;
      TdbTreeEntry entry = new TdbTreeEntry();
      entry.m_level = DOMUtils.getIntegerAttr(node, "LEVEL", 0);
      DOMUtils.sinkChildren(node, entry, null);
      m_entries.Add(entry);
    }

    /// <summary>
    /// Turns the BT, NT and RT names into links between entries, both ways.
    /// </summary>
    internal void fixup()
    {
      // Entries are keyed by the normalized term, or by the term when that is empty, ignoring
      // case. When names repeat, the first entry keeps the key.
      Dictionary<string, TdbTreeEntry> byName = new Dictionary<string, TdbTreeEntry>(StringComparer.OrdinalIgnoreCase);
      foreach (TdbTreeEntry e in m_entries) {
        string name = e.NormalizedTerm.Length > 0 ? e.NormalizedTerm : e.Term;
        if (!byName.ContainsKey(name)) byName[name] = e;
      }
      foreach (TdbTreeEntry e in m_entries) {
        // BT naming X makes X a parent of e and e a child of X, and NT does the reverse. Names
        // with no entry add no link.
        foreach (string bt in e.m_bt) link(byName, bt, e, e.m_parents, true);
        foreach (string nt in e.m_nt) link(byName, nt, e, e.m_children, false);
        foreach (string rt in e.m_rt) {
          TdbTreeEntry other;
          if (byName.TryGetValue(rt, out other)) {
            addOnce(e.m_relations, other);
            addOnce(other.m_relations, e);
          }
        }
      }
    }

    private static void link(Dictionary<string, TdbTreeEntry> byName, string name, TdbTreeEntry e, List<TdbTreeEntry> list, bool broader)
    {
      TdbTreeEntry other;
      if (!byName.TryGetValue(name, out other)) return;
      addOnce(list, other);
      addOnce(broader ? other.m_children : other.m_parents, e);
    }

    private static void addOnce(List<TdbTreeEntry> list, TdbTreeEntry e)
    {
      // Because of this check, a pair named from both sides (A's NT is B and B's BT is A) is
      // linked once, and a second fixup adds nothing.
      if (!list.Contains(e)) list.Add(e);
    }

    public IEnumerator<TdbTreeEntry> GetEnumerator()
    {
      return m_entries.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return m_entries.GetEnumerator();
    }
  }
}
