// Stand-in for the text-database server (not the real product): QUERY_REQ (CCL and XPath
// statements, checkpoint, rollback, history detail) and WINDOW_REQ. Its CCL is a plain subset:
//   BASE db                     open a database: a search set of all its records
//   FIND expr                   search the open database (Query.cs; {_SXX}=n names set n); made
//                               only of set references, search the database of the first set
//   DELETE {_SXX}=n, DELETE ALL delete search sets
//   DISPLAY [n], SHOW [n]       the records of set n (default the last) into a kernel window
//   EXPAND field[=mask]         the index terms of a field as a term list (SearchTerms.cs)
//   RELATE term                 a thesaurus term with its broader, narrower and related terms
//   USE THESAURUS name          the thesaurus RELATE looks in
// {_FIN}, {_OPN}, {_DEL} and {_ORX} stand for FIND, BASE, DELETE and OR.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace XpiServer
{
    public partial class Dispatcher
    {
        // The message code of a reply whose statement left no search set.
        public const int MsgAllSetsDeleted = 33699;

        partial void RegisterSearch()
        {
            m_features.Add(2); // DidYouMean: DYM with a FIND that finds nothing
            m_features.Add(4); // OnDemandTermLists: TERMS PAGED_DISPLAY and TERM_REQ
            m_features.Add(5); // SearchComforters: NOTIFY SEARCH_COMFORTER over TCP
            m_features.Add(14); // DatabaseInSearchHistory: DETAIL BASE
            Register("QUERY_REQ", QueryRequest);
            Register("WINDOW_REQ", WindowRequest);
            RegisterSearchTerms();
        }

        partial void RegisterSearchTerms();

        partial void SearchSetRecords(ServerSession session, int number, ref Database db, ref QueryResult result)
        {
            SearchSet set = session.Search.Set(number);
            if (set == null) return;
            db = set.Db;
            result = set.Result;
        }

        // A form test formats the session's last search set where it is over the form's database.
        partial void CurrentSearchSet(ServerSession session, Database db, ref QueryResult result)
        {
            SearchSet last = session.Search.Sets.Count == 0 ? null : session.Search.Sets[session.Search.Sets.Count - 1];
            if (last != null && last.Db == db) result = last.Result;
        }

        partial void KeepSearch(ServerSession session, XmlElement req)
        {
            SearchState saved;
            if (Op(req) == "LOGOUT" && Flag(req, "SAVE"))
                Store.SavedSearches[session.User.Name] = session.Search;
            else if (Op(req) == "LOGIN" && Flag(req, "RESTART") && Store.SavedSearches.TryGetValue(session.User.Name, out saved))
            {
                session.Search = saved;
                Store.SavedSearches.Remove(session.User.Name);
            }
        }

        private void QueryRequest(ServerSession session, XmlElement req, XmlElement res)
        {
            switch (Op(req))
            {
                case "QUERY":
                    XmlElement q = req["QUERY"];
                    if (q == null) throw new XpiError(ErrBadOperation, "QUERY_REQ needs a QUERY");
                    if (q.GetAttribute("DIALECT") == "XPATH")
                        XPath(session, q.InnerText.Trim(), res);
                    else
                        Ccl(session, q.InnerText.Trim(), Flag(q, "PAGED_DISPLAY"), res);
                    break;
                case "CHECKPOINT":
                    session.Checkpoint = session.Search.Copy();
                    break;
                case "ROLLBACK":
                    if (session.Checkpoint == null) throw new XpiError(ErrBadOperation, "No checkpoint to roll back to");
                    session.Search = session.Checkpoint.Copy();
                    break;
                case "GET_HISTORY":
                    SearchSet set = session.Search.Set(RecordInt(req, "ID", 0));
                    if (set == null) throw new XpiError(ErrNotFound, "No search set " + req.GetAttribute("ID"));
                    Detail(res, set);
                    break;
                default:
                    throw new XpiError(ErrBadOperation, "Unsupported QUERY_REQ operation " + Op(req));
            }
        }

        private static readonly Dictionary<string, string> CclTokens = new Dictionary<string, string>
            { { "{_FIN}", "FIND" }, { "{_OPN}", "BASE" }, { "{_DEL}", "DELETE" }, { "{_ORX}", "OR" } };

        private void Ccl(ServerSession session, string statement, bool paged, XmlElement res)
        {
            string text = Regex.Replace(statement, @"\{_(FIN|OPN|DEL|ORX)\}", m => CclTokens[m.Value]);
            text = Regex.Replace(text, @"\s+", " ");
            int space = text.IndexOf(' ');
            string verb = (space < 0 ? text : text.Substring(0, space)).ToUpperInvariant();
            string rest = space < 0 ? "" : text.Substring(space + 1);
            SearchState s = session.Search;
            switch (verb)
            {
                case "BASE":
                    Database db = Store.Database(rest);
                    s.Base = db;
                    Add(res, "BASE").SetAttribute("NAME", db.Name);
                    QueryResult all = new QueryResult();
                    foreach (StoredRecord r in db.LiveRecords())
                    {
                        all.Records.Add(r);
                        all.Hits[r] = 0;
                        all.HitFields[r] = new HashSet<string>();
                    }
                    NewSet(session, db, "BASE " + db.Name, "", all, res);
                    break;
                case "FIND":
                    Match sets = Regex.Match(rest, @"^(?:\s|\(|\)|(?:AND|OR|NOT)\b|\{_SXX\}\s*=\s*(\d+))+$", RegexOptions.IgnoreCase);
                    SearchSet first = sets.Success && sets.Groups[1].Success ? s.Set(int.Parse(sets.Groups[1].Captures[0].Value)) : null;
                    Database over = first != null ? first.Db : s.Base;
                    if (over == null) throw new XpiError(ErrBadQuery, "No database is open: use BASE first");
                    Search(session, over, rest, "FIND " + rest, res);
                    break;
                case "DELETE":
                    DeleteSets(session, rest, res);
                    break;
                case "DISPLAY":
                case "SHOW":
                    Display(session, verb, rest, res);
                    break;
                case "EXPAND":
                    ExpandTerms(session, rest, paged, res);
                    break;
                case "RELATE":
                    RelateTerm(session, rest, res);
                    break;
                case "USE":
                    Match use = Regex.Match(rest, @"^THESAURUS (\S+)$", RegexOptions.IgnoreCase);
                    if (!use.Success) throw new XpiError(ErrBadQuery, "USE needs THESAURUS and a name");
                    Database thes = Store.Database(use.Groups[1].Value);
                    if (thes.Kind != 'T') throw new XpiError(ErrBadQuery, thes.Name + " is not a thesaurus");
                    s.Thesaurus = thes;
                    Add(res, "THESAURUS", thes.Comment).SetAttribute("NAME", thes.Name);
                    break;
                default:
                    throw new XpiError(ErrBadQuery, "Unknown command: " + verb);
            }
            Add(res, "COMMAND", text);
        }

        // XPath: [/DB]//FIELD[.='value'], a search for the value in the field.
        private void XPath(ServerSession session, string xpath, XmlElement res)
        {
            Match m = Regex.Match(xpath, @"^(?:/(\w+))?//(\w+)\[\s*\.\s*=\s*(['""])(.*)\3\s*\]$");
            if (!m.Success) throw new XpiError(ErrBadQuery, "XPath not served: " + xpath);
            Database db = m.Groups[1].Success ? Store.Database(m.Groups[1].Value) : session.Search.Base;
            if (db == null) throw new XpiError(ErrBadQuery, "No database is open");
            Search(session, db, m.Groups[2].Value + "=\"" + m.Groups[4].Value + "\"", xpath, res);
        }

        // Runs a search with a comforter before and after; a client that breaks off gets ABORT.
        private void Search(ServerSession session, Database db, string query, string command, XmlElement res)
        {
            SearchState s = session.Search;
            if (!session.Comfort("SEARCH_COMFORTER", "Searching " + db.Name + ": " + command))
            {
                Add(res, "ABORT");
                return;
            }
            QueryResult result = Query.Evaluate(db, query, n => s.Set(n) == null ? null : s.Set(n).Result);
            if (!session.Comfort("SEARCH_COMFORTER", result.Records.Count + " records found in " + db.Name))
            {
                Add(res, "ABORT");
                return;
            }
            NewSet(session, db, command, query, result, res);
            if (result.Records.Count == 0)
            {
                string dym = DidYouMean(db, query);
                if (dym != null) Add(res, "DYM", "FIND " + dym);
            }
        }

        // Adds a set to the history; the HISTORY update carries the new set. No window is written:
        // only a command that displays into a window writes it.
        private void NewSet(ServerSession session, Database db, string command, string query, QueryResult result, XmlElement res)
        {
            SearchState s = session.Search;
            SearchSet set = new SearchSet { Number = ++s.LastNumber, Db = db, Command = command, Query = query, Result = result };
            s.Sets.Add(set);
            XmlElement history = Add(res, "HISTORY");
            history.SetAttribute("TYPE", "UPDATE");
            Detail(history, set);
        }

        private static void Detail(XmlElement parent, SearchSet set)
        {
            XmlElement d = Add(parent, "DETAIL", set.Command);
            d.SetAttribute("BASE", set.Db.Name);
            d.SetAttribute("SEARCH", set.Number.ToString());
            d.SetAttribute("RECS", set.Recs.ToString());
            d.SetAttribute("HITS", set.Hits.ToString());
            if (set.Db.Property("GRAPH") == "T") d.SetAttribute("GRAPH", "T");
        }

        // DELETE ALL, or DELETE {_SXX}=n ...: the remaining sets as HISTORY, or when none remain
        // the message that all are gone.
        private void DeleteSets(ServerSession session, string rest, XmlElement res)
        {
            SearchState s = session.Search;
            bool all = rest.ToUpperInvariant() == "ALL";
            List<SearchSet> gone = all ? new List<SearchSet>(s.Sets) : new List<SearchSet>();
            foreach (Match m in Regex.Matches(rest, @"\{_SXX\}\s*=\s*(\d+)"))
            {
                SearchSet set = s.Set(int.Parse(m.Groups[1].Value));
                if (set == null) throw new XpiError(ErrNotFound, "No search set " + m.Groups[1].Value);
                gone.Add(set);
            }
            if (gone.Count == 0 && !all) throw new XpiError(ErrBadQuery, "DELETE needs ALL or {_SXX}=n");
            s.Sets.RemoveAll(gone.Contains);
            if (s.Sets.Count > 0)
            {
                XmlElement history = Add(res, "HISTORY");
                foreach (SearchSet set in s.Sets) Detail(history, set);
                return;
            }
            XmlElement msg = Add(Add(res, "MSGS"), "MSG", "All search sets are deleted");
            msg.SetAttribute("NR", MsgAllSetsDeleted.ToString());
        }

        // The words of the query (not fields, operators or set references), for hit positions.
        private static List<string> QueryWords(string query)
        {
            string q = Regex.Replace(query, @"\{_SXX\}\s*=\s*\d+|\w+\s*=|\b(AND|OR|NOT)\b", " ", RegexOptions.IgnoreCase);
            return Regex.Matches(q, @"[\p{L}\p{N}*]+").Select(m => m.Value.ToUpperInvariant()).ToList();
        }

        private static bool IsQueryWord(List<string> words, string word)
        {
            string w = word.ToUpperInvariant();
            return words.Any(q => q.EndsWith("*") ? w.StartsWith(q.TrimEnd('*'), StringComparison.Ordinal) : w == q);
        }

        // Each unknown word of a query that found nothing, replaced by the nearest word of the
        // database (at most two edits away); null when no word changes.
        private static string DidYouMean(Database db, string query)
        {
            HashSet<string> words = new HashSet<string>();
            foreach (StoredRecord r in db.LiveRecords())
                foreach (StoredPart p in r.Parts)
                    foreach (StoredField f in p.Fields)
                        if (f.Type == 1 || f.Type == 3)
                            foreach (string v in f.Values)
                                foreach (Match w in Regex.Matches(v, @"[\p{L}\p{N}]+")) words.Add(w.Value.ToUpperInvariant());
            bool changed = false;
            string dym = Regex.Replace(query, @"(?<![=\w{])[\p{L}\p{N}]+(?![\w}=])", m =>
            {
                string w = m.Value.ToUpperInvariant();
                if (w == "AND" || w == "OR" || w == "NOT" || words.Contains(w)) return m.Value;
                string best = words.Where(c => Distance(c, w) <= 2).OrderBy(c => Distance(c, w)).ThenBy(c => c).FirstOrDefault();
                if (best == null) return m.Value;
                changed = true;
                return best;
            });
            return changed ? dym : null;
        }

        private static int Distance(string a, string b)
        {
            int[,] d = new int[a.Length + 1, b.Length + 1];
            for (int i = 0; i <= a.Length; i++) d[i, 0] = i;
            for (int j = 0; j <= b.Length; j++) d[0, j] = j;
            for (int i = 1; i <= a.Length; i++)
                for (int j = 1; j <= b.Length; j++)
                    d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + (a[i - 1] == b[j - 1] ? 0 : 1));
            return d[a.Length, b.Length];
        }

        // ---- kernel windows ----

        private void WindowRequest(ServerSession session, XmlElement req, XmlElement res)
        {
            string type = req.GetAttribute("TYPE");
            KernelWindow w;
            if (Op(req) == "CREATE")
            {
                w = new KernelWindow { Id = ++session.LastWindowId, Type = type, Rows = Math.Max(1, RecordInt(req, "ROWSZ", 20)) };
                session.Windows[w.Id] = w;
                WriteWindow(res, w);
                return;
            }
            if (!session.Windows.TryGetValue(RecordInt(req, "ID", 0), out w) || w.Type != type)
                throw new XpiError(ErrNotFound, "No " + type + " window " + req.GetAttribute("ID"));
            switch (Op(req))
            {
                case "MAP":
                    session.Mapped[type] = w.Id;
                    break;
                case "DELETE":
                    session.Windows.Remove(w.Id);
                    if (session.Mapped.ContainsKey(type) && session.Mapped[type] == w.Id) session.Mapped.Remove(type);
                    break;
                case "SCROLL":
                    switch (req.GetAttribute("COMMAND"))
                    {
                        case "": if (w.Top + w.Rows < w.Lines.Count) w.Top += w.Rows; break;
                        case "_SCB": w.Top = Math.Max(0, w.Top - w.Rows); break;
                        case "_SCN": w.Top = w.Starts.Where(l => l > w.Top).DefaultIfEmpty(w.Top).First(); break;
                        case "_SCP": w.Top = w.Starts.Where(l => l < w.Top).DefaultIfEmpty(0).Last(); break;
                        default: throw new XpiError(ErrBadOperation, "Unknown scroll command " + req.GetAttribute("COMMAND"));
                    }
                    WriteWindow(res, w);
                    break;
                default:
                    throw new XpiError(ErrBadOperation, "Unsupported WINDOW_REQ operation " + Op(req));
            }
        }

        // The page of a window from its top line: lines in Base64 (UTF-8), hits on those lines.
        private static void WriteWindow(XmlElement parent, KernelWindow w)
        {
            XmlElement e = Add(parent, "WINDOW");
            e.SetAttribute("ID", w.Id.ToString());
            e.SetAttribute("TYPE", w.Type);
            e.SetAttribute("TOP", TF(w.Top == 0));
            e.SetAttribute("BOTTOM", TF(w.Top + w.Rows >= w.Lines.Count));
            e.SetAttribute("SCROLLING", TF(w.Lines.Count > w.Rows));
            e.SetAttribute("FOCUS", "F");
            e.SetAttribute("NOLF", "F");
            int end = Math.Min(w.Lines.Count, w.Top + w.Rows);
            for (int i = w.Top; i < end; i++) Add(e, "L", Convert.ToBase64String(Encoding.UTF8.GetBytes(w.Lines[i])));
            foreach (int[] hit in w.Hits.Where(h => h[0] >= w.Top && h[0] < end))
            {
                XmlElement h = Add(e, "HIT");
                h.SetAttribute("LINE", (hit[0] - w.Top).ToString());
                h.SetAttribute("START", hit[1].ToString());
                h.SetAttribute("LENGTH", hit[2].ToString());
            }
        }

        // DISPLAY or SHOW [n]: a line per record and per field value, hits where query words are.
        private void Display(ServerSession session, string type, string rest, XmlElement res)
        {
            SearchState s = session.Search;
            int number;
            SearchSet set = int.TryParse(rest, out number) ? s.Set(number) : s.Sets.LastOrDefault();
            if (set == null) throw new XpiError(ErrNotFound, "No search set " + rest);
            int id;
            KernelWindow w;
            if (!session.Mapped.TryGetValue(type, out id))
            {
                w = new KernelWindow { Id = ++session.LastWindowId, Type = type, Rows = 20 };
                session.Windows[w.Id] = w;
                session.Mapped[type] = w.Id;
            }
            else w = session.Windows[id];
            w.Lines.Clear();
            w.Hits.Clear();
            w.Starts.Clear();
            w.Top = 0;
            List<string> words = QueryWords(set.Query);
            List<StoredRecord> records = set.Result.Records.FindAll(r => !r.Deleted);
            for (int i = 0; i < records.Count; i++)
            {
                w.Starts.Add(w.Lines.Count);
                string name = set.Db.RecordName(records[i]);
                w.Lines.Add("Record " + (i + 1) + " of " + records.Count + " in " + set.Db.Name + (name.Length > 0 ? ": " + name : ""));
                foreach (StoredPart p in records[i].Parts)
                    foreach (StoredField f in p.Fields.Where(f => f.Type != 14))
                        foreach (string v in f.Values)
                        {
                            string prefix = f.Name + ": ";
                            foreach (Match m in Regex.Matches(v, @"[\p{L}\p{N}]+"))
                                if (IsQueryWord(words, m.Value))
                                    w.Hits.Add(new[] { w.Lines.Count, prefix.Length + m.Index, m.Length });
                            w.Lines.Add(prefix + v);
                        }
            }
            WriteWindow(res, w);
        }
    }
}
