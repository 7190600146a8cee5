// Stand-in for the text-database server (not the real product): what a session keeps of its
// searches: the numbered search sets, the current database and thesaurus, a checkpoint copy,
// kernel windows and term lists; and the seed's thesaurus records.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace XpiServer
{
    // A search set: its number, the database searched, the parsed command and what it found.
    public class SearchSet
    {
        public int Number;
        public Database Db;
        public string Command;
        public QueryResult Result;

        public long Recs { get { return Result.Records.Count; } }
        public long Hits { get { return Result.HitCount; } }
    }

    // The search history and the search context; Copy makes a checkpoint (sets do not change).
    public class SearchState
    {
        public List<SearchSet> Sets = new List<SearchSet>();
        public int LastNumber;
        public Database Base, Thesaurus;

        public SearchState Copy()
        {
            SearchState copy = (SearchState)MemberwiseClone();
            copy.Sets = new List<SearchSet>(Sets);
            return copy;
        }

        public SearchSet Set(int number)
        {
            return Sets.Find(s => s.Number == number);
        }
    }

    // A kernel window: its lines (the whole output), hit positions (line, start, length), the
    // first line shown and the lines where each record starts.
    public class KernelWindow
    {
        public int Id, Rows, Top;
        public string Type;
        public List<string> Lines = new List<string>();
        public List<int[]> Hits = new List<int[]>();
        public List<int> Starts = new List<int>();
    }

    // A term of a term list and the number of records holding it.
    public class ListedTerm
    {
        public string Name;
        public long Recs;
    }

    public partial class ServerSession
    {
        public SearchState Search = new SearchState();
        public SearchState Checkpoint;
        public readonly Dictionary<int, KernelWindow> Windows = new Dictionary<int, KernelWindow>();
        // Window id by type, for the windows the client mapped.
        public readonly Dictionary<string, int> Mapped = new Dictionary<string, int>();
        public int LastWindowId, LastTermSetId;
        // The last term list asked for page by page, and the term sets made from it.
        public List<ListedTerm> PagedTerms;
        public readonly Dictionary<int, List<ListedTerm>> TermSets = new Dictionary<int, List<ListedTerm>>();
    }

    public partial class Store
    {
        // Search histories saved by a logout, by user, until a login restarts them.
        public readonly Dictionary<string, SearchState> SavedSearches = new Dictionary<string, SearchState>(StringComparer.OrdinalIgnoreCase);

        // REC elements of a BASE: one record each, an attribute per field, values split at '|'.
        partial void LoadSearchSeed(XmlElement seed)
        {
            foreach (XmlElement e in seed.SelectNodes("BASE[REC]"))
            {
                Database db = Database(e.GetAttribute("NAME"));
                foreach (XmlElement rec in e.SelectNodes("REC"))
                {
                    StoredRecord r = new StoredRecord();
                    foreach (XmlAttribute a in rec.Attributes)
                    {
                        FieldDef def = db.Field(a.Name);
                        StoredField f = new StoredField { Name = def.Name, Type = def.Type };
                        f.Values.AddRange(a.Value.Split('|'));
                        r.Head.Fields.Add(f);
                    }
                    db.AddRecord(r, this);
                }
            }
        }
    }
}
