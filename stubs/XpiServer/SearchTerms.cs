// Stand-in for the text-database server (not the real product): term lists (EXPAND, TERM_REQ),
// thesaurus lookups (RELATE) and XML fragment sets of search sets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace XpiServer
{
    public partial class Dispatcher
    {
        partial void RegisterSearchTerms()
        {
            Register("XML_FRAGMENT_SET_REQ", FragmentSet);
            m_replyNames["XML_FRAGMENT_SET_REQ"] = "FRAGMENTSET";
        }

        // EXPAND field[=mask]: the field's index terms (words of a text field, whole values of
        // others) in the open database, upper-cased, sorted, with their record counts; a mask
        // ending in * keeps the terms that begin so. Paged, only the count comes now and the
        // terms by TERM_REQ.
        private void ExpandTerms(ServerSession session, string rest, bool paged, XmlElement res)
        {
            Database db = session.Search.Base;
            if (db == null) throw new XpiError(ErrBadQuery, "No database is open: use BASE first");
            int eq = rest.IndexOf('=');
            FieldDef def = db.Field((eq < 0 ? rest : rest.Substring(0, eq)).Trim());
            if (def == null) throw new XpiError(ErrBadQuery, "No field " + rest + " in " + db.Name);
            string mask = eq < 0 ? "*" : rest.Substring(eq + 1).Trim().ToUpperInvariant();
            SortedDictionary<string, long> terms = new SortedDictionary<string, long>(StringComparer.Ordinal);
            foreach (StoredRecord r in db.LiveRecords().Where(r => r.Indexed))
            {
                HashSet<string> own = new HashSet<string>();
                foreach (StoredPart p in r.Parts)
                {
                    StoredField f = p.Field(def.Name);
                    if (f == null) continue;
                    foreach (string v in f.Values)
                        if (def.Type == 1) own.UnionWith(Regex.Matches(v, @"[\p{L}\p{N}]+").Select(m => m.Value.ToUpperInvariant()));
                        else own.Add(v.Trim().ToUpperInvariant());
                }
                foreach (string t in own)
                    if (mask.EndsWith("*") ? t.StartsWith(mask.TrimEnd('*'), StringComparison.Ordinal) : t == mask)
                        terms[t] = terms.TryGetValue(t, out long n) ? n + 1 : 1;
            }
            List<ListedTerm> list = terms.Select(t => new ListedTerm { Name = t.Key, Recs = t.Value }).ToList();
            XmlElement e = Add(res, "TERMS");
            e.SetAttribute("NR", list.Count.ToString());
            if (paged)
            {
                e.SetAttribute("PAGED_DISPLAY", "T");
                session.PagedTerms = list;
                return;
            }
            foreach (ListedTerm t in list) WriteTerm(e, t);
        }

        private static void WriteTerm(XmlElement parent, ListedTerm t)
        {
            XmlElement e = Add(parent, "TERM");
            e.SetAttribute("NAME", t.Name);
            e.SetAttribute("RECS", t.Recs.ToString());
        }

        // TERM_REQ (registered with the facet term lists): CREATE keeps the last paged term list
        // as a term set; GET sends terms FROM..TO of it.
        partial void SearchTermRequest(ServerSession session, XmlElement req, XmlElement res)
        {
            int id = RecordInt(req, "TERMSET_ID", 0);
            List<ListedTerm> terms;
            switch (Op(req))
            {
                case "CREATE":
                    if (session.PagedTerms == null) throw new XpiError(ErrNotFound, "No paged term list to keep");
                    session.TermSets[++session.LastTermSetId] = session.PagedTerms;
                    Add(res, "TERMSET").SetAttribute("TERMSET_ID", session.LastTermSetId.ToString());
                    break;
                case "GET":
                    if (!session.TermSets.TryGetValue(id, out terms)) throw new XpiError(ErrNotFound, "No term set " + id);
                    int from = Math.Max(1, RecordInt(req, "FROM", 1));
                    foreach (ListedTerm t in terms.Skip(from - 1).Take(RecordInt(req, "TO", terms.Count) - from + 1)) WriteTerm(res, t);
                    break;
                case "DELETE":
                    session.TermSets.Remove(id);
                    break;
                default:
                    throw new XpiError(ErrBadOperation, "Unsupported TERM_REQ operation " + Op(req));
            }
        }

        // RELATE term: from the thesaurus in use (else the first one), the term's broader terms,
        // the term, its narrower terms (those that name it broader) and its related terms (named
        // either way); each with its own BT, NT, RT, synonyms (UF) and scope note (SN).
        private void RelateTerm(ServerSession session, string term, XmlElement res)
        {
            Database thes = session.Search.Thesaurus ?? Store.Databases.Values.FirstOrDefault(d => d.Kind == 'T');
            if (thes == null) throw new XpiError(ErrNotFound, "No thesaurus");
            List<StoredRecord> records = thes.LiveRecords();
            Func<StoredRecord, string> name = r => r.Head.Value(thes.Field("TERM"));
            Func<StoredRecord, string, List<string>> values = (r, f) =>
            {
                StoredField v = r.Head.Field(f);
                return v == null ? new List<string>() : v.Values;
            };
            Func<string, StoredRecord> find = t => records.Find(r => string.Equals(name(r), t, StringComparison.OrdinalIgnoreCase));
            Func<StoredRecord, List<string>> narrower = r => records.Where(o => values(o, "BT").Contains(name(r), StringComparer.OrdinalIgnoreCase)).Select(name).ToList();
            Func<StoredRecord, List<string>> related = r => values(r, "RT").Union(records.Where(o => values(o, "RT").Contains(name(r), StringComparer.OrdinalIgnoreCase)).Select(name), StringComparer.OrdinalIgnoreCase).ToList();
            StoredRecord found = find(term.Trim());
            if (found == null) throw new XpiError(ErrNotFound, "No term " + term + " in " + thes.Name);
            List<StoredRecord> broader = values(found, "BT").Select(find).Where(r => r != null).ToList();
            int level = broader.Count > 0 ? 1 : 0;
            XmlElement tree = Add(res, "THES_TERMS");
            Action<StoredRecord, int> write = (r, l) =>
            {
                XmlElement e = Add(tree, "TERM");
                e.SetAttribute("LEVEL", l.ToString());
                XmlElement ct = Add(e, "CT");
                Add(ct, "P", name(r));
                Add(ct, "PN", name(r).ToUpperInvariant());
                foreach (KeyValuePair<string, List<string>> section in new Dictionary<string, List<string>>
                    { { "BT", values(r, "BT") }, { "NT", narrower(r) }, { "RT", related(r) } })
                    if (section.Value.Count > 0)
                    {
                        XmlElement s = Add(e, section.Key);
                        foreach (string t in section.Value) Add(s, "PN", t.ToUpperInvariant());
                    }
                if (values(r, "UF").Count > 0)
                {
                    XmlElement uf = Add(e, "UF");
                    foreach (string t in values(r, "UF")) Add(uf, "P", t);
                }
                if (values(r, "SN").Count > 0) Add(e, "COMMENT", values(r, "SN")[0]);
            };
            foreach (StoredRecord r in broader) write(r, 0);
            write(found, level);
            foreach (StoredRecord r in narrower(found).Select(find)) write(r, level + 1);
            foreach (StoredRecord r in related(found).Select(find).Where(r => r != null)) write(r, level);
        }

        // FRAGMENT_SPEC SEARCH_SET FROM TO HITS + an XPath: for records FROM..TO of the set, as
        // RECORD elements with an element per field value, the nodes the XPath selects; with
        // HITS the query words in their text marked as HIT.
        private void FragmentSet(ServerSession session, XmlElement req, XmlElement res)
        {
            XmlElement spec = req["FRAGMENT_SPEC"];
            if (spec == null) throw new XpiError(ErrBadOperation, "XML_FRAGMENT_SET_REQ needs a FRAGMENT_SPEC");
            SearchSet set = session.Search.Set(RecordInt(spec, "SEARCH_SET", 0));
            if (set == null) throw new XpiError(ErrNotFound, "No search set " + spec.GetAttribute("SEARCH_SET"));
            List<string> words = QueryWords(set.Query);
            List<StoredRecord> records = set.Result.Records.FindAll(r => !r.Deleted);
            int from = Math.Max(1, RecordInt(spec, "FROM", 1));
            for (int i = from; i <= Math.Min(records.Count, RecordInt(spec, "TO", records.Count)); i++)
            {
                XmlElement rec = res.OwnerDocument.CreateElement("RECORD");
                foreach (StoredField f in records[i - 1].Head.Fields.Where(f => f.Type != 14))
                    foreach (string v in f.Values) Add(rec, f.Name, v);
                XmlNodeList nodes;
                try { nodes = rec.SelectNodes(spec.InnerText.Trim()); }
                catch (System.Xml.XPath.XPathException e) { throw new XpiError(ErrBadQuery, e.Message); }
                foreach (XmlNode n in nodes.Cast<XmlNode>().ToList())
                {
                    XmlElement fragment = Add(res, "FRAGMENT");
                    fragment.SetAttribute("RIS", i.ToString());
                    fragment.SetAttribute("BASE", set.Db.Name);
                    fragment.SetAttribute("ID", records[i - 1].Id.ToString());
                    fragment.AppendChild(n.CloneNode(true));
                    if (Flag(spec, "HITS")) MarkHits(fragment, words);
                }
            }
        }

        private static void MarkHits(XmlNode node, List<string> words)
        {
            foreach (XmlNode child in node.ChildNodes.Cast<XmlNode>().ToList())
            {
                if (child.NodeType != XmlNodeType.Text)
                {
                    MarkHits(child, words);
                    continue;
                }
                int pos = 0;
                foreach (Match m in Regex.Matches(child.Value, @"[\p{L}\p{N}]+"))
                {
                    if (!IsQueryWord(words, m.Value)) continue;
                    XmlElement hit = node.OwnerDocument.CreateElement("HIT");
                    hit.InnerText = m.Value;
                    node.InsertBefore(node.OwnerDocument.CreateTextNode(child.Value.Substring(pos, m.Index - pos)), child);
                    node.InsertBefore(hit, child);
                    pos = m.Index + m.Length;
                }
                if (pos == 0) continue;
                node.InsertBefore(node.OwnerDocument.CreateTextNode(child.Value.Substring(pos)), child);
                node.RemoveChild(child);
            }
        }
    }
}
