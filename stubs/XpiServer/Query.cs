// Stand-in for the text-database server (not the real product): evaluates a CCL search
// expression over the records of a database, in its plainest form:
//   word            the word in any text or phrase field (word* = words that begin so)
//   w1 w2           the words one after the other in one field value
//   FIELD=value     text field: the words in that field; phrase field: the whole value;
//                   integer, number, date and time fields: the value (value* = values that begin so)
//   {_SXX}=n        the records of search set n, with their hits
//   a AND b, a OR b, a NOT b, ( ... )   with AND binding tighter than OR, NOT tighter than AND
// Words compare without regard to case. Every word or value that matches is a hit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace XpiServer
{
    public class QueryResult
    {
        // The matching records in record id order.
        public readonly List<StoredRecord> Records = new List<StoredRecord>();
        // Per matching record: its hits and the names of the fields they are in.
        public readonly Dictionary<StoredRecord, int> Hits = new Dictionary<StoredRecord, int>();
        public readonly Dictionary<StoredRecord, HashSet<string>> HitFields = new Dictionary<StoredRecord, HashSet<string>>();

        public long HitCount
        {
            get
            {
                long n = 0;
                foreach (int h in Hits.Values) n += h;
                return n;
            }
        }
    }

    public static class Query
    {
        // Evaluates the expression over the live, indexed records of the database. A malformed expression
        // or an unknown field is an error reply.
        public static QueryResult Evaluate(Database db, string ccl, Func<int, QueryResult> sets = null)
        {
            Parser p = new Parser(db, Tokens(ccl)) { Sets = sets };
            Dictionary<StoredRecord, Match> matches = p.Or();
            if (p.Pos < p.Tokens.Count)
                throw new XpiError(Dispatcher.ErrBadQuery, "Unexpected '" + p.Tokens[p.Pos] + "' in the query");
            QueryResult result = new QueryResult();
            foreach (StoredRecord r in db.Records)
            {
                Match m;
                if (!matches.TryGetValue(r, out m)) continue;
                result.Records.Add(r);
                result.Hits[r] = m.Hits;
                result.HitFields[r] = m.Fields;
            }
            return result;
        }

        private class Match
        {
            public int Hits;
            public HashSet<string> Fields = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            public Match Add(Match other)
            {
                Match m = new Match { Hits = Hits + other.Hits };
                m.Fields.UnionWith(Fields);
                m.Fields.UnionWith(other.Fields);
                return m;
            }
        }

        private static bool IsOperator(string token)
        {
            string t = token.ToUpperInvariant();
            return t == "AND" || t == "OR" || t == "NOT";
        }

        // Words, quoted strings (kept with their quotes), and the single characters ( ) =.
        private static List<string> Tokens(string text)
        {
            List<string> tokens = new List<string>();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '(' || c == ')' || c == '=') { tokens.Add(c.ToString()); i++; continue; }
                int start = i;
                if (c == '"')
                {
                    i = text.IndexOf('"', i + 1);
                    if (i < 0) throw new XpiError(Dispatcher.ErrBadQuery, "Unclosed quote in the query");
                    tokens.Add(text.Substring(start, ++i - start));
                    continue;
                }
                while (i < text.Length && !char.IsWhiteSpace(text[i]) && "()=\"".IndexOf(text[i]) < 0) i++;
                tokens.Add(text.Substring(start, i - start));
            }
            return tokens;
        }

        // The words of a value, upper-cased.
        private static List<string> Words(string text)
        {
            List<string> words = new List<string>();
            StringBuilder w = new StringBuilder();
            foreach (char c in text + " ")
            {
                if (char.IsLetterOrDigit(c) || c == '*') { w.Append(char.ToUpperInvariant(c)); continue; }
                if (w.Length > 0) words.Add(w.ToString());
                w.Clear();
            }
            return words;
        }

        private static bool WordMatches(string pattern, string word)
        {
            return pattern.EndsWith("*") ? word.StartsWith(pattern.TrimEnd('*'), StringComparison.Ordinal) : word == pattern;
        }

        private class Parser
        {
            public readonly List<string> Tokens;
            public int Pos;
            public Func<int, QueryResult> Sets;
            private readonly Database m_db;

            public Parser(Database db, List<string> tokens)
            {
                m_db = db;
                Tokens = tokens;
            }

            private bool Next(string op)
            {
                if (Pos < Tokens.Count && string.Equals(Tokens[Pos], op, StringComparison.OrdinalIgnoreCase))
                {
                    Pos++;
                    return true;
                }
                return false;
            }

            public Dictionary<StoredRecord, Match> Or()
            {
                Dictionary<StoredRecord, Match> left = And();
                while (Next("OR"))
                {
                    Dictionary<StoredRecord, Match> right = And();
                    foreach (KeyValuePair<StoredRecord, Match> e in right)
                    {
                        Match m;
                        left[e.Key] = left.TryGetValue(e.Key, out m) ? m.Add(e.Value) : e.Value;
                    }
                }
                return left;
            }

            private Dictionary<StoredRecord, Match> And()
            {
                Dictionary<StoredRecord, Match> left = Not();
                while (Next("AND"))
                {
                    Dictionary<StoredRecord, Match> right = Not();
                    Dictionary<StoredRecord, Match> both = new Dictionary<StoredRecord, Match>();
                    foreach (KeyValuePair<StoredRecord, Match> e in left)
                    {
                        Match m;
                        if (right.TryGetValue(e.Key, out m)) both[e.Key] = e.Value.Add(m);
                    }
                    left = both;
                }
                return left;
            }

            private Dictionary<StoredRecord, Match> Not()
            {
                Dictionary<StoredRecord, Match> left = Unit();
                while (Next("NOT"))
                {
                    foreach (StoredRecord r in Unit().Keys) left.Remove(r);
                }
                return left;
            }

            private Dictionary<StoredRecord, Match> Unit()
            {
                if (Next("("))
                {
                    Dictionary<StoredRecord, Match> inner = Or();
                    if (!Next(")")) throw new XpiError(Dispatcher.ErrBadQuery, "Missing ')' in the query");
                    return inner;
                }
                if (Sets != null && Pos + 2 < Tokens.Count && Tokens[Pos] == "{_SXX}" && Tokens[Pos + 1] == "=")
                {
                    int n;
                    QueryResult set = int.TryParse(Tokens[Pos + 2], out n) ? Sets(n) : null;
                    if (set == null) throw new XpiError(Dispatcher.ErrBadQuery, "No search set " + Tokens[Pos + 2]);
                    Pos += 3;
                    Dictionary<StoredRecord, Match> found = new Dictionary<StoredRecord, Match>();
                    foreach (StoredRecord r in set.Records)
                    {
                        Match m = new Match { Hits = set.Hits[r] };
                        m.Fields.UnionWith(set.HitFields[r]);
                        found[r] = m;
                    }
                    return found;
                }
                FieldDef field = null;
                if (Pos + 1 < Tokens.Count && Tokens[Pos + 1] == "=")
                {
                    field = m_db.Field(Tokens[Pos]);
                    if (field == null) throw new XpiError(Dispatcher.ErrBadQuery, "No field " + Tokens[Pos] + " in " + m_db.Name);
                    Pos += 2;
                }
                StringBuilder value = new StringBuilder();
                while (Pos < Tokens.Count && !IsOperator(Tokens[Pos]) && "()=".IndexOf(Tokens[Pos]) < 0)
                {
                    if (value.Length > 0) value.Append(' ');
                    value.Append(Tokens[Pos++].Trim('"'));
                }
                if (value.Length == 0) throw new XpiError(Dispatcher.ErrBadQuery, "A search term is missing in the query");
                return Term(field, value.ToString());
            }

            // The records a term matches, with a hit for each match.
            private Dictionary<StoredRecord, Match> Term(FieldDef field, string value)
            {
                Dictionary<StoredRecord, Match> found = new Dictionary<StoredRecord, Match>();
                List<string> pattern = Words(value);
                foreach (StoredRecord r in m_db.LiveRecords())
                {
                    if (!r.Indexed) continue;
                    Match m = new Match();
                    foreach (StoredPart part in r.Parts)
                        foreach (StoredField f in part.Fields)
                        {
                            if (field != null ? !string.Equals(f.Name, field.Name, StringComparison.OrdinalIgnoreCase) : f.Type != 1 && f.Type != 3)
                                continue;
                            int hits = 0;
                            foreach (string v in f.Values)
                                hits += field == null || f.Type == 1 ? Sequences(pattern, Words(v)) : ValueMatches(f.Type, value, v) ? 1 : 0;
                            if (hits == 0) continue;
                            m.Hits += hits;
                            m.Fields.Add(f.Name);
                        }
                    if (m.Hits > 0) found[r] = m;
                }
                return found;
            }

            // How often the pattern words stand one after the other among the words.
            private static int Sequences(List<string> pattern, List<string> words)
            {
                int n = 0;
                for (int i = 0; pattern.Count > 0 && i + pattern.Count <= words.Count; i++)
                {
                    int k = 0;
                    while (k < pattern.Count && WordMatches(pattern[k], words[i + k])) k++;
                    if (k == pattern.Count) n++;
                }
                return n;
            }

            // A whole value: numbers compare as numbers, other values as text without regard to
            // case; a trailing * matches the values that begin so.
            private static bool ValueMatches(int type, string pattern, string value)
            {
                double a, b;
                if ((type == 9 || type == 10) && !pattern.EndsWith("*")
                    && double.TryParse(pattern, NumberStyles.Float, CultureInfo.InvariantCulture, out a)
                    && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out b))
                    return a == b;
                string v = string.Join(" ", value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
                if (pattern.EndsWith("*"))
                    return v.StartsWith(pattern.TrimEnd('*'), StringComparison.OrdinalIgnoreCase);
                return string.Equals(v, pattern, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
