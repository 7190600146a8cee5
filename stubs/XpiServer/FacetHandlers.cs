// Stand-in for the text-database server (not the real product): FACET_REQ (facets counted from
// the record store over a search set, a database or the open database; baselines) and the
// paged TERM_REQ of facet term lists. A facet's COMMAND, less {_DIS} and {_SXX}=n, reads
//   FIELD=mask      TERMLIST: the terms of the field (words of a text field, else its values);
//                   KVP: the VALUE_FIELD values paired with a NAME_FIELD value equal to FIELD
//   CLASS(mask)     CLASS: the class values, held in a record's INT___CLASS_NAMES field
// then [{_FRQ}=lo {_FTL} hi | {_FRQ}>=lo | {_FRQ}<=hi] [{_SOR}={_FRQ}]. In a mask # stands for
// any characters and ? for one. A SEARCH facet's COMMANDs are queries ([FIND] expr, Query.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace XpiServer
{
    // A facet value, the number of records holding it and, with a baseline in use, the
    // baseline's count (else -1).
    public class FacetValue
    {
        public string Name;
        public long Recs, Baseline = -1;
    }

    public partial class ServerSession
    {
        // Facet baselines (value -> record count) by BASELINE_KEY, facet term lists by TERMSET_ID.
        public readonly Dictionary<string, Dictionary<string, long>> FacetBaselines = new Dictionary<string, Dictionary<string, long>>();
        public readonly Dictionary<int, List<FacetValue>> FacetTermSets = new Dictionary<int, List<FacetValue>>();
    }

    public partial class Dispatcher
    {
        private const string ClassField = "INT___CLASS_NAMES";

        partial void RegisterFacets()
        {
            m_features.Add(17); // KernelFacetBaselines: structured facet COMMANDs and baselines
            Register("FACET_REQ", FacetRequest);
            Register("TERM_REQ", FacetTermRequest);
        }

        // Every TERM_REQ that is not about a facet term list; the search area serves it.
        partial void SearchTermRequest(ServerSession session, XmlElement req, XmlElement res);

        private void FacetTermRequest(ServerSession session, XmlElement req, XmlElement res)
        {
            int id = RecordInt(req, "TERMSET_ID", -1);
            List<FacetValue> values;
            if (!session.FacetTermSets.TryGetValue(id, out values))
            {
                SearchTermRequest(session, req, res);
                return;
            }
            switch (Op(req))
            {
                case "GET":
                    int to = Math.Min(values.Count, RecordInt(req, "TO", values.Count));
                    for (int i = Math.Max(1, RecordInt(req, "FROM", 1)); i <= to; i++) FacetValueElement(res, "TERMSET_TERM", values[i - 1]);
                    break;
                case "DELETE":
                    session.FacetTermSets.Remove(id);
                    break;
                default:
                    throw new XpiError(ErrBadOperation, "Unsupported TERM_REQ operation " + Op(req) + " on a facet term list");
            }
        }

        private void FacetRequest(ServerSession session, XmlElement req, XmlElement res)
        {
            if (Op(req) == "CLEAR_BASELINE")
                session.FacetBaselines.Clear();
            else if (Op(req).Length > 0)
                throw new XpiError(ErrBadOperation, "Unsupported FACET_REQ operation " + Op(req));
            else
                foreach (XmlElement spec in req.SelectNodes("FACET_SPEC")) Facet(session, spec, res);
        }

        // Counts one FACET_SPEC; a term facet's values become a term list the client pages through.
        private void Facet(ServerSession session, XmlElement spec, XmlElement res)
        {
            Database db;
            HashSet<StoredRecord> records = FacetRecords(session, spec, out db);
            List<XmlElement> commands = spec.SelectNodes("COMMANDS/COMMAND").Cast<XmlElement>().ToList();
            if (commands.Count == 0) throw new XpiError(ErrBadQuery, "FACET_SPEC " + spec.GetAttribute("ID") + " has no COMMAND");
            bool search = spec.GetAttribute("TYPE") == "SEARCH";
            Dictionary<string, long> counts = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
            Match m = null;
            if (search)
                for (int i = 0; i < commands.Count; i++)
                {
                    string query = Regex.Replace(commands[i].InnerText, @"^\s*(FIND|\{_FIN\})\s", "", RegexOptions.IgnoreCase);
                    QueryResult found = Query.Evaluate(db, query, n => session.Search.Set(n) == null ? null : session.Search.Set(n).Result);
                    counts[i.ToString()] = found.Records.Count(records.Contains);
                }
            else
            {
                m = Regex.Match(Regex.Replace(commands[0].InnerText, @"\{_DIS\}|\{_SXX\}\s*=\s*\d+", " ").Trim(),
                    @"^(?:CLASS\((?<mask>.*?)\)|(?<field>[^\s=]+)\s*=\s*(?<mask>.*?))(?:\s*\{_FRQ\}\s*(?<op>>=|<=|=)\s*(?<a>\d+)(?:\s*\{_FTL\}\s*(?<b>\d+))?)?(?<sor>\s*\{_SOR\}=\{_FRQ\})?$");
                if (!m.Success) throw new XpiError(ErrBadQuery, "Facet command not served: " + commands[0].InnerText);
                string type = spec.GetAttribute("TYPE"), mask = m.Groups["mask"].Value.Trim();
                XmlElement kvp = spec["KVP_SPEC"];
                if (type == "KVP" && kvp == null) throw new XpiError(ErrBadQuery, "A KVP facet needs a KVP_SPEC");
                string[] fields = type == "CLASS" ? new[] { ClassField } : type == "KVP" ? new[] { kvp.GetAttribute("NAME_FIELD"), kvp.GetAttribute("VALUE_FIELD") } : new[] { m.Groups["field"].Value };
                foreach (string name in fields)
                    if (db.Field(name) == null && name != ClassField) throw new XpiError(ErrBadQuery, "No field " + name + " in " + db.Name);
                Regex masked = new Regex("^" + string.Concat(mask.Select(c => c == '#' ? ".*" : c == '?' ? "." : Regex.Escape(c.ToString()))) + "$",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
                foreach (StoredRecord r in records)
                    foreach (string term in new HashSet<string>(FacetTerms(type == "KVP", fields, m.Groups["field"].Value, r).Where(t => masked.IsMatch(t)), StringComparer.OrdinalIgnoreCase))
                        counts[term] = counts.TryGetValue(term, out long n) ? n + 1 : 1;
            }

            string key = spec.GetAttribute("BASELINE_KEY");
            if (Flag(spec, "RESET_BASELINE") || Flag(spec, "SET_BASELINE") && !session.FacetBaselines.ContainsKey(key))
                session.FacetBaselines[key] = new Dictionary<string, long>(counts, counts.Comparer);
            Dictionary<string, long> baseline = null;
            if (Flag(spec, "USE_BASELINE") && !session.FacetBaselines.TryGetValue(key, out baseline))
                throw new XpiError(ErrNotFound, "No facet baseline " + key);

            List<FacetValue> values = counts.Select(e => new FacetValue { Name = e.Key, Recs = e.Value }).ToList();
            List<FacetValue> atEnd = new List<FacetValue>();
            if (baseline != null)
            {
                foreach (FacetValue v in values) v.Baseline = baseline.TryGetValue(v.Name, out long b) ? b : 0;
                // Values only the baseline holds: at the end, or sorted in with the others.
                foreach (KeyValuePair<string, long> e in baseline.Where(e => !search && !counts.ContainsKey(e.Key)))
                    (commands[0].GetAttribute("BASELINE_POSITION") == "INLINE" ? values : atEnd).Add(new FacetValue { Name = e.Key, Baseline = e.Value });
            }

            XmlElement facet = Add(res, "FACET");
            facet.SetAttribute("ID", spec.GetAttribute("ID"));
            if (search)
            {
                foreach (FacetValue v in values) FacetValueElement(facet, "VALUE", v);
                facet.SetAttribute("COUNT", values.Count.ToString());
                return;
            }
            values = SortFacet(values, spec, commands[0], m).Concat(SortFacet(atEnd, spec, commands[0], m)).ToList();
            int id = ++session.LastTermSetId;
            session.FacetTermSets[id] = values;
            facet.SetAttribute("COUNT", values.Count.ToString());
            facet.SetAttribute("INLINE", "F");
            facet.SetAttribute("TERMSET_ID", id.ToString());
        }

        // The indexed records of the SEARCH_SET, else of the BASE, else of the open database.
        private HashSet<StoredRecord> FacetRecords(ServerSession session, XmlElement spec, out Database db)
        {
            IEnumerable<StoredRecord> records;
            if (spec.HasAttribute("SEARCH_SET"))
            {
                SearchSet set = session.Search.Set(RecordInt(spec, "SEARCH_SET", 0));
                if (set == null) throw new XpiError(ErrNotFound, "No search set " + spec.GetAttribute("SEARCH_SET"));
                db = set.Db;
                records = set.Result.Records;
            }
            else
            {
                db = spec.HasAttribute("BASE") ? Store.Database(spec.GetAttribute("BASE")) : session.Search.Base;
                if (db == null) throw new XpiError(ErrBadQuery, "No database is open");
                records = db.Records;
            }
            return new HashSet<StoredRecord>(records.Where(r => !r.Deleted && r.Indexed));
        }

        // The terms a record gives a facet over the field (fields[0]); a key-value facet pairs the
        // name field's values with the value field's (fields[1]) and takes those named key.
        private static IEnumerable<string> FacetTerms(bool kvp, string[] fields, string key, StoredRecord r)
        {
            foreach (StoredPart p in r.Parts)
            {
                StoredField f = p.Field(fields[0]);
                if (f == null) continue;
                if (kvp)
                {
                    StoredField v = p.Field(fields[1]);
                    for (int i = 0; v != null && i < Math.Min(f.Values.Count, v.Values.Count); i++)
                        if (string.Equals(f.Values[i], key, StringComparison.OrdinalIgnoreCase)) yield return v.Values[i];
                }
                else
                    foreach (string value in f.Values)
                        if (f.Type != 1) yield return value;
                        else foreach (Match w in Regex.Matches(value, @"[\p{L}\p{N}]+")) yield return w.Value.ToUpperInvariant();
            }
        }

        // Sorted as the COMMAND's TERM_SORT_ORDER and TERM_SORT_DIRECTION ask; without them by
        // frequency (descending) with {_SOR}={_FRQ}, else by text (ascending), REVERSED turning
        // that round. Only values within the frequency limits stay.
        private static IEnumerable<FacetValue> SortFacet(List<FacetValue> values, XmlElement spec, XmlElement command, Match m)
        {
            long lo = 0, hi = long.MaxValue;
            if (m.Groups["op"].Success)
            {
                long a = long.Parse(m.Groups["a"].Value);
                if (m.Groups["op"].Value == "<=") hi = a;
                else lo = a;
                if (m.Groups["op"].Value == "=") hi = m.Groups["b"].Success ? long.Parse(m.Groups["b"].Value) : a;
            }
            bool byFrequency = m.Groups["sor"].Success, descending = byFrequency != Flag(spec, "REVERSED");
            if (command.HasAttribute("TERM_SORT_ORDER"))
            {
                byFrequency = command.GetAttribute("TERM_SORT_ORDER") == "FREQ";
                descending = command.GetAttribute("TERM_SORT_DIRECTION") == "DESCENDING";
            }
            IEnumerable<FacetValue> kept = values.Where(v => v.Recs >= lo && v.Recs <= hi);
            StringComparer text = StringComparer.OrdinalIgnoreCase;
            if (!byFrequency) return descending ? kept.OrderByDescending(v => v.Name, text) : kept.OrderBy(v => v.Name, text);
            return (descending ? kept.OrderByDescending(v => v.Recs) : kept.OrderBy(v => v.Recs)).ThenBy(v => v.Name, text);
        }

        private static void FacetValueElement(XmlElement parent, string name, FacetValue v)
        {
            XmlElement e = Add(parent, name);
            e.SetAttribute("NAME", v.Name);
            e.SetAttribute("RECS", v.Recs.ToString());
            if (v.Baseline >= 0) e.SetAttribute("BASELINE_RECS", v.Baseline.ToString());
        }
    }
}
