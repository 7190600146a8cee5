// Stand-in for the text-database server (not the real product): graph databases (GRAPH_REQ).
// A graph database is a database with GENERAL GRAPH=T; it gets the graph fields when its design
// is put. Its records are edges (TYPE=E: from S_DB/S_RID to T_DB/T_RID, label NAME, WEIGHT) and
// vertices (TYPE=V); a vertex of a path is a record, named by its database and id. Edge sets
// ("graph sets") and vertex sets are search sets of the session (SearchState.cs).
//   FIND        the edges (of GRAPH_SET when given, named EDGE when given) whose source and target
//               lie in the SOURCE and TARGET restrictions: NORMAL the records of a set, GRAPH the
//               target ends (as source) or source ends (as target) of a set's edges, UNIVERSE any
//   RESOLVE     the target (GET_TARGET=T) or source records of GRAPH_SET's edges, one database
//   TRANSITIVE  the edges reachable from SOURCE_SET in MAX_DEPTH steps (0: any), against their
//               direction with REVERSE, only those leading to TARGET_SET when it is given
//   QUERY       a search (Query.cs) in the graph database (in GRAPH_SET when given); edges only
//               make a graph set
//   GET_PATHS   the simple paths from SOURCE_SET to TARGET_SET (ALL, at most MAX_PATHS) or the
//               lightest (SHORTEST); with GRAPH_DETAILS SNAPSHOT=T each step sends a
//               GRAPH_COMFORTER with the working and result paths, and a BREAK ends the search
// CONDITION (NAME='a' {_ORX} NAME='b' ...) limits TRANSITIVE and GET_PATHS to edges so named.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace XpiServer
{
    public partial class Dispatcher
    {
        private static readonly string[] GraphFields = { "ID", "TYPE", "NAME", "S_TYPE", "S_DB", "S_RID", "S_UUID",
            "T_TYPE", "T_DB", "T_RID", "T_UUID", "WEIGHT", "PROP_NAME", "PROP_VALUE", "V_DB", "V_RID", "V_UUID" };

        private class GraphEdge
        {
            public StoredRecord Record;
            public string Name;
            public double Weight;
            public (string Db, int Id) Source, Target;
        }

        // A path: its vertices and the edges between them.
        private class GraphPath
        {
            public List<(string Db, int Id)> Vertices = new List<(string, int)>();
            public List<GraphEdge> Edges = new List<GraphEdge>();

            public (string Db, int Id) End { get { return Vertices[Vertices.Count - 1]; } }
            public double Weight { get { return Edges.Sum(e => e.Weight); } }
        }

        partial void RegisterGraph()
        {
            Register("GRAPH_REQ", GraphRequest);
        }

        // A graph database gets the graph fields it lacks; ID names the records.
        private void AddGraphFields(Database db)
        {
            if (db.Property("GRAPH") != "T") return;
            foreach (string name in GraphFields.Where(n => db.Field(n) == null))
            {
                XmlElement f = Store.Xml.CreateElement("FIELD");
                Add(f, "NAME", name);
                Add(f, "STYPE", name == "WEIGHT" ? "NUMBER" : name.EndsWith("_RID") ? "INTEGER" : "PHRASE");
                if (name == "ID" && db.Flagged("RID") == null) Add(f, "RID", "T");
                db.PutField(f, Store.Xml);
            }
        }

        private void GraphRequest(ServerSession session, XmlElement req, XmlElement res)
        {
            Database g = Store.Database(req.GetAttribute("BASE"));
            if (g.Property("GRAPH") != "T") throw new XpiError(ErrBadOperation, g.Name + " is not a graph database");
            SearchState s = session.Search;
            int graphSet = RecordInt(req, "GRAPH_SET", 0);
            List<GraphEdge> edges = Edges(g, graphSet > 0 ? SetOf(s, graphSet).Result.Records : g.Records, req.GetAttribute("CONDITION"));
            bool reverse = Flag(req, "REVERSE");
            switch (Op(req))
            {
                case "FIND":
                    HashSet<(string, int)> from = Restriction(s, g, req, "SOURCE"), to = Restriction(s, g, req, "TARGET");
                    string name = req.GetAttribute("EDGE");
                    GraphResult(res, NewGraphSet(s, g, "GRAPH FIND", edges.Where(e => (name.Length == 0 || Same(e.Name, name))
                        && (from == null || from.Contains(e.Source)) && (to == null || to.Contains(e.Target))).Select(e => e.Record)), "GRAPH");
                    break;
                case "RESOLVE":
                    List<(string Db, int Id)> ends = edges.Select(e => Flag(req, "GET_TARGET") ? e.Target : e.Source).Distinct().ToList();
                    if (ends.Select(v => v.Db).Distinct().Count() > 1)
                        throw new XpiError(ErrBadOperation, "The vertices lie in several databases");
                    Database db = ends.Count == 0 ? g : Store.Database(ends[0].Db);
                    GraphResult(res, NewGraphSet(s, db, "GRAPH RESOLVE", ends.Select(v => db.Record(v.Id)).Where(r => r != null && !r.Deleted)), "NORMAL");
                    break;
                case "TRANSITIVE":
                    GraphResult(res, NewGraphSet(s, g, "GRAPH TRANSITIVE", Transitive(s, g, req, edges, reverse)), "GRAPH");
                    break;
                case "QUERY":
                    QueryResult q = Query.Evaluate(g, req.GetAttribute("QUERY"), n => s.Set(n) == null ? null : s.Set(n).Result);
                    if (graphSet > 0) q.Records.RemoveAll(r => !SetOf(s, graphSet).Result.Records.Contains(r));
                    bool edgesOnly = q.Records.Count > 0 && Edges(g, q.Records, "").Count == q.Records.Count;
                    GraphResult(res, NewGraphSet(s, g, "GRAPH QUERY " + req.GetAttribute("QUERY"), q.Records), edgesOnly ? "GRAPH" : "NORMAL");
                    break;
                case "GET_PATHS":
                    List<GraphPath> paths = Paths(session, g, req, edges, reverse);
                    Add(res, "SUMMARY").SetAttribute("COUNT", paths.Count.ToString());
                    foreach (GraphPath p in paths) WritePath(res, p);
                    break;
                default:
                    throw new XpiError(ErrBadOperation, "Unsupported GRAPH_REQ operation " + Op(req));
            }
        }

        private static SearchSet SetOf(SearchState s, int number)
        {
            SearchSet set = s.Set(number);
            if (set == null) throw new XpiError(ErrNotFound, "No search set " + number);
            return set;
        }

        // The live edges among the records, named as CONDITION asks.
        private static List<GraphEdge> Edges(Database g, IEnumerable<StoredRecord> records, string condition)
        {
            List<string> names = Regex.Matches(condition, @"NAME=(?:'([^']*)'|(\S+))")
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
            List<GraphEdge> edges = new List<GraphEdge>();
            foreach (StoredRecord r in records.Where(r => !r.Deleted && Same(r.Head.Value(g.Field("TYPE")), "E")))
            {
                GraphEdge e = new GraphEdge { Record = r, Name = r.Head.Value(g.Field("NAME")), Source = GraphEnd(g, r, "S"), Target = GraphEnd(g, r, "T") };
                double.TryParse(r.Head.Value(g.Field("WEIGHT")), NumberStyles.Float, CultureInfo.InvariantCulture, out e.Weight);
                if (names.Count == 0 || names.Any(n => Same(n, e.Name))) edges.Add(e);
            }
            return edges;
        }

        private static (string, int) GraphEnd(Database g, StoredRecord r, string side)
        {
            int id;
            int.TryParse(r.Head.Value(g.Field(side + "_RID")), out id);
            return (r.Head.Value(g.Field(side + "_DB")).ToUpperInvariant(), id);
        }

        // The vertices a SOURCE or TARGET set allows; null for any.
        private static HashSet<(string, int)> Restriction(SearchState s, Database g, XmlElement req, string side)
        {
            int number = RecordInt(req, side + "_SET", 0);
            string type = req.GetAttribute(side + "_SET_TYPE");
            if (number <= 0 || type == "UNIVERSE") return null;
            SearchSet set = SetOf(s, number);
            if (type == "GRAPH")
                return new HashSet<(string, int)>(Edges(g, set.Result.Records, "").Select(e => side == "SOURCE" ? e.Target : e.Source));
            return new HashSet<(string, int)>(set.Result.Records.Where(r => !r.Deleted).Select(r => (set.Db.Name.ToUpperInvariant(), r.Id)));
        }

        private static (string, int) From(GraphEdge e, bool reverse)
        {
            return reverse ? e.Target : e.Source;
        }

        private static (string, int) To(GraphEdge e, bool reverse)
        {
            return reverse ? e.Source : e.Target;
        }

        private static IEnumerable<StoredRecord> Transitive(SearchState s, Database g, XmlElement req, List<GraphEdge> edges, bool reverse)
        {
            int depth = RecordInt(req, "MAX_DEPTH", 0);
            HashSet<(string, int)> frontier = Restriction(s, g, req, "SOURCE") ?? new HashSet<(string, int)>(edges.Select(e => From(e, reverse)));
            HashSet<(string, int)> seen = new HashSet<(string, int)>(frontier), targets = Restriction(s, g, req, "TARGET");
            List<GraphEdge> taken = new List<GraphEdge>();
            for (int level = 0; frontier.Count > 0 && (depth <= 0 || level < depth); level++)
            {
                List<GraphEdge> step = edges.Where(e => frontier.Contains(From(e, reverse))).ToList();
                taken.AddRange(step);
                frontier = new HashSet<(string, int)>(step.Select(e => To(e, reverse)).Where(seen.Add));
            }
            if (targets == null) return taken.Select(e => e.Record);
            // Keep the edges from which a target can be reached.
            bool grown = true;
            while (grown)
            {
                grown = false;
                foreach (GraphEdge e in taken)
                    if (targets.Contains(To(e, reverse)) && targets.Add(From(e, reverse))) grown = true;
            }
            return taken.Where(e => targets.Contains(To(e, reverse))).Select(e => e.Record);
        }

        // Breadth first, a step per level: paths that visit no vertex twice.
        private static List<GraphPath> Paths(ServerSession session, Database g, XmlElement req, List<GraphEdge> edges, bool reverse)
        {
            int depth = RecordInt(req, "MAX_DEPTH", 0), max = RecordInt(req, "MAX_PATHS", 0);
            SearchState s = session.Search;
            HashSet<(string, int)> targets = Restriction(s, g, req, "TARGET");
            List<GraphPath> working = (Restriction(s, g, req, "SOURCE") ?? new HashSet<(string, int)>(edges.Select(e => From(e, reverse))))
                .Select(v => new GraphPath { Vertices = { v } }).ToList();
            List<GraphPath> found = new List<GraphPath>();
            XmlElement details = req["GRAPH_DETAILS"];
            for (int level = 0; working.Count > 0 && (depth <= 0 || level < depth); level++)
            {
                List<GraphPath> next = new List<GraphPath>();
                foreach (GraphPath p in working)
                    foreach (GraphEdge e in edges.Where(e => From(e, reverse) == p.End && !p.Vertices.Contains(To(e, reverse))))
                    {
                        GraphPath longer = new GraphPath();
                        longer.Vertices.AddRange(p.Vertices);
                        longer.Vertices.Add(To(e, reverse));
                        longer.Edges.AddRange(p.Edges);
                        longer.Edges.Add(e);
                        next.Add(longer);
                        if (targets == null || targets.Contains(longer.End)) found.Add(longer);
                    }
                working = next;
                if (details != null && Flag(details, "SNAPSHOT") && !PathSnapshot(session, working, found)) break;
            }
            if (req.GetAttribute("ALGORITHM") == "SHORTEST") return found.OrderBy(p => p.Weight).ThenBy(p => p.Edges.Count).Take(1).ToList();
            return max > 0 ? found.Take(max).ToList() : found;
        }

        // A GRAPH_COMFORTER with the working and result paths; false when the client breaks off.
        private static bool PathSnapshot(ServerSession session, List<GraphPath> working, List<GraphPath> found)
        {
            XmlElement answer = session.Notify("GRAPH_COMFORTER", n =>
            {
                foreach (var list in new[] { ("WORK_LIST", working), ("RESULT_LIST", found) })
                {
                    XmlElement e = Add(n, "PATH_LIST");
                    e.SetAttribute("PATH_LIST_TYPE", list.Item1);
                    Add(e, "SUMMARY").SetAttribute("COUNT", list.Item2.Count.ToString());
                    foreach (GraphPath p in list.Item2) WritePath(e, p);
                }
            });
            return answer == null || answer.InnerText != "BREAK";
        }

        private static void WritePath(XmlElement parent, GraphPath p)
        {
            XmlElement path = Add(parent, "PATH");
            path.SetAttribute("WEIGHT", p.Weight.ToString(CultureInfo.InvariantCulture));
            for (int i = 0; i < p.Vertices.Count; i++)
            {
                if (i > 0)
                {
                    XmlElement e = Add(path, "EDGE");
                    e.SetAttribute("NAME", p.Edges[i - 1].Name);
                    e.SetAttribute("WEIGHT", p.Edges[i - 1].Weight.ToString(CultureInfo.InvariantCulture));
                }
                XmlElement v = Add(path, "VERTEX");
                v.SetAttribute("BASE", p.Vertices[i].Db);
                v.SetAttribute("ID", p.Vertices[i].Id.ToString());
            }
        }

        private static SearchSet NewGraphSet(SearchState s, Database db, string command, IEnumerable<StoredRecord> records)
        {
            QueryResult result = new QueryResult();
            foreach (StoredRecord r in records.Distinct().OrderBy(r => r.Id))
            {
                result.Records.Add(r);
                result.Hits[r] = 0;
                result.HitFields[r] = new HashSet<string>();
            }
            SearchSet set = new SearchSet { Number = ++s.LastNumber, Db = db, Command = command, Result = result };
            s.Sets.Add(set);
            return set;
        }

        private static void GraphResult(XmlElement res, SearchSet set, string type)
        {
            XmlElement e = Add(res, "RESULT");
            e.SetAttribute("GRAPH_SET", set.Number.ToString());
            e.SetAttribute("SET_TYPE", type);
            e.SetAttribute("COUNT", set.Recs.ToString());
        }
    }
}
