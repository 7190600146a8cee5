/*
 * Tests graph databases: building vertices and edges, navigating and resolving edge sets,
 * transitive closure, queries, path search and path notifications. Create makes a uniquely named
 * database with a LABEL field by adding a static counter to the prefix, so tests on the shared
 * server never reuse a name. Abcd builds a fixed four-vertex graph of weighted knows and likes
 * edges, closes it and returns a newly opened TdbGraph. V turns a vertex name into the search-set
 * id that navigation and path methods take. Most assertions are counts traced from that one graph.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TelraNo.Trip.Obsaria.Data;
using TelraNo.Trip.Obsaria.Database;
using TelraNo.Trip.Obsaria.Graph;
using TelraNo.Trip.Obsaria.Session;
using Xunit;

namespace TelraNo.Trip.Obsaria.Tests
{
    public class GraphTests : IClassFixture<StandIn>
    {
        private readonly StandIn m_server;
        /// <summary>
        /// Shared by every test in the class and incremented before use, so the first name is
        /// prefix plus 1.
        /// </summary>
        private static int s_count;

        public GraphTests(StandIn server)
        {
            m_server = server;
        }

        // A new database named after the prefix; a graph database when graph is set.
        private static TdbDatabaseDesign Create(TdbSession s, string prefix, bool graph)
        {
            TdbDatabaseDesign d = new TdbDatabaseDesign(s);
            d.Name = prefix + ++s_count;
            TdbFieldDesign f = new TdbFieldDesign();
            f.Name = "LABEL";
            f.Type = "PHRASE";
            d.AddField(f);
            // IsGraph chooses the kind of database and must be set before Put.
            d.IsGraph = graph;
            d.Put();
            return d;
        }

        // Vertices A..D in the graph itself: A-knows(1)->B-knows(2)->C-knows(1)->D, A-likes(5)->C.
        private TdbGraph Abcd(out TdbSession s)
        {
            s = m_server.Login(StandIn.Manager, StandIn.ManagerPassword);
            string name = Create(s, "G", true).Name;
            TdbGraph g = new TdbGraph(s, name);
            // Vertices carry no referenced record, and v[0] to v[3] are A to D.
            TdbGraphRecord[] v = "ABCD".Select(c => g.CreateVertex(c.ToString(), null, true)).ToArray();
            // Each tuple is label, source index, target index and weight.
            foreach (var (label, from, to, weight) in new[] { ("knows", 0, 1, 1.0), ("knows", 1, 2, 2.0), ("knows", 2, 3, 1.0), ("likes", 0, 2, 5.0) })
            {
                TdbGraphRecord e = g.CreateEdge(label, v[from], v[to], false);
                e.Weight = weight;
                e.Commit();
            }
            // Closing and reopening gives callers a graph read back after the commits.
            g.Close();
            return new TdbGraph(s, name);
        }

        // The vertex set of a label.
        private static int V(TdbGraph g, string label)
        {
            // The query result's SearchId names the set of vertices with that name.
            return g.GraphSet.Query("NAME=" + label).SearchId;
        }

        [Fact]
        public void OpensAndClosesAGraphDatabase()
        {
            TdbSession s = m_server.Login(StandIn.Manager, StandIn.ManagerPassword);
            TdbDatabaseDesign d = Create(s, "EMPTY", true);
            TdbGraph g = new TdbGraph(s, d);
            Assert.Equal(d.Name, g.GraphDatabaseName);
            // A new graph database holds no edges but still gets a positive search id; after Close
            // that id can no longer be added to a search.
            Assert.Equal(0, g.GraphSet.EdgeCount);
            int id = g.GraphSet.SearchId;
            Assert.True(id > 0);
            g.Close();
            Assert.NotEqual(0, StandIn.Code(() => new TdbSearch(s).AddSearchSet(id)));
        }

        [Fact]
        public void CreatesVerticesAndEdgesBetweenRecords()
        {
            TdbSession s = m_server.Login(StandIn.Manager, StandIn.ManagerPassword);
            string people = Create(s, "PEOPLE", false).Name;
            TdbRecord[] p = new TdbRecord[2];
            for (int i = 0; i < 2; i++)
            {
                p[i] = new TdbRecord(s);
                p[i].Database = people;
                p[i].Head.CreateField("LABEL", TdbFieldType.PhraseField).AppendValue("p" + i);
                p[i].Commit();
            }
            string name = Create(s, "G", true).Name;
            TdbGraph g = new TdbGraph(s, name);
            // A vertex can reference a record either through the TdbRecord itself or through a
            // database, record id and label.
            TdbGraphRecord v0 = g.CreateVertex("alice", p[0], true), v1 = g.CreateVertex("bob", people, p[1].RecordId, "p1", true);
            TdbGraphRecord knows = g.CreateEdge("knows", p[0], p[1], false);
            // A tiny weight checks that the value reads back exactly.
            knows.Weight = 0.00001;
            knows.SetProperty("since", "2020");
            knows.Commit();
            // Edges can also be given as database and record-id pairs, here from p1 to p0, or as
            // two vertex record ids.
            g.CreateEdge("likes", people, p[1].RecordId, people, p[0].RecordId, true);
            g.CreateEdge("same", v0.RecordId, v1.RecordId, true);

            TdbGraphSet set = new TdbGraph(s, name).GraphSet;
            // EdgeCount bounds the loop, yet the list holds vertices too, so here it counts every
            // graph record in the set.
            List<TdbGraphRecord> all = Enumerable.Range(0, set.EdgeCount).Select(i => set[i]).ToList();
            TdbGraphRecord bob = all.Single(r => r.IsVertex && r.Name == "bob");
            Assert.Equal(new object[] { people, p[1].RecordId }, new object[] { bob.ReferenceDatabase, bob.ReferenceRecordId });
            Assert.Equal(p[0].RecordId, all.Single(r => r.Name == "alice").ReferenceRecordId);
            Dictionary<string, TdbGraphRecord> edges = all.Where(r => r.IsEdge).ToDictionary(r => r.Name);
            Assert.Equal(3, edges.Count);
            TdbGraphRecord e = edges["knows"];
            Assert.Equal(new object[] { people, p[0].RecordId, people, p[1].RecordId, 0.00001, 1, "2020" },
                new object[] { e.SourceDatabase, e.SourceRecordId, e.TargetDatabase, e.TargetRecordId, e.Weight, e.PropertyCount, e.GetProperty("since") });
            Assert.Equal(new[] { p[1].RecordId, p[0].RecordId }, new[] { edges["likes"].SourceRecordId, edges["likes"].TargetRecordId });
            // An edge between vertices reports the graph database, upper-cased, as its source
            // database.
            Assert.Equal(new object[] { name.ToUpper(), v0.RecordId, v1.RecordId }, new object[] { edges["same"].SourceDatabase, edges["same"].SourceRecordId, edges["same"].TargetRecordId });
        }

        [Fact]
        public void NavigatesEdgeSets()
        {
            TdbSession s;
            TdbGraph g = Abcd(out s);
            TdbGraphSet all = g.GraphSet, fromA = all.Source(V(g, "A")), intoD = all.Target(V(g, "D"));
            // From A: knows A→B and likes A→C, giving 2. Into C: B→C and A→C, giving 2. Into D:
            // only C→D, giving 1. Following knows from 0 gives all three knows edges.
            Assert.Equal(new[] { 2, 2, 1, 3 }, new[] { fromA.EdgeCount, all.Target(V(g, "C")).EdgeCount, intoD.EdgeCount, all.Follow("knows", 0).EdgeCount });
            Assert.Equal("knows", fromA.Follow("knows", V(g, "D"))[0].Name);
            Assert.Equal(1, intoD.Backtrack("likes", V(g, "A")).EdgeCount);
            Assert.Equal(0, intoD.Backtrack("knows", V(g, "A")).EdgeCount);
            // A separate search changing its base between steps leaves the merge result as
            // asserted.
            new TdbSearch(s).Execute("BASE BOOKS");
            // A's two edges plus C→D give 3 edges, with weights read back as 1, 1 and 5.
            TdbGraphSet merged = fromA.Merge(intoD);
            Assert.Equal(3, merged.EdgeCount);
            Assert.Equal(new[] { 1.0, 1.0, 5.0 }, Enumerable.Range(0, 3).Select(i => merged[i].Weight));
        }

        [Fact]
        public void ResolvesEdgesToVertexSets()
        {
            TdbSession s;
            TdbGraph g = Abcd(out s);
            // A's edges lead to B and C; the edges into C come from A (likes) and B (knows).
            TdbSearchSet targets = g.GraphSet.Source(V(g, "A")).ResolveTargets(), sources = g.GraphSet.Target(V(g, "C")).ResolveSources();
            Assert.Equal(new[] { "B", "C" }, targets.Cast<TdbGraphRecord>().Select(r => r.Name));
            Assert.Equal(new[] { "A", "B" }, sources.Cast<TdbGraphRecord>().Select(r => r.Name));
        }

        [Fact]
        public void TransitiveClosure()
        {
            TdbSession s;
            TdbGraph g = Abcd(out s);
            TdbGraphSet all = g.GraphSet;
            // Following knows from A reaches all three knows edges. A limit of 1 leaves A's own
            // two edges. Stopping at C gives A→B, B→C and A→C. From D with the fifth argument
            // true, all four edges are reached.
            Assert.Equal(3, all.Transitive(V(g, "A"), 0, new[] { "knows" }, 0, false, false).EdgeCount);
            Assert.Equal(2, all.Transitive(V(g, "A"), 0, null, 1, false, false).EdgeCount);
            Assert.Equal(3, all.Transitive(V(g, "A"), V(g, "C"), null, 0, false, false).EdgeCount);
            Assert.Equal(4, all.Transitive(V(g, "D"), 0, null, 0, true, false).EdgeCount);
        }

        [Fact]
        public void QueriesGiveEdgeOrVertexSets()
        {
            TdbSession s;
            TdbGraph g = Abcd(out s);
            // Index 1 of the knows edges has weight 2.0, the B→C edge. A vertex result has no
            // graph set but can be read as a search set.
            TdbGraphQueryResult edges = g.GraphSet.Query("TYPE=E AND NAME=knows"), vertex = g.GraphSet.Query("NAME=B");
            Assert.True(edges.IsEdgeSet);
            Assert.Equal(TdbGraphRecordType.Edge, edges.ToGraphSet()[0].GraphRecordType);
            Assert.Equal(new[] { 3, 3, 3 }, new[] { edges.RecordCount, edges.ToGraphSet().EdgeCount, edges.ToSearchSet().RecordCount });
            Assert.Equal(2.0, edges.ToGraphSet()[1].Weight);
            Assert.True(vertex.IsVertexSet);
            Assert.Null(vertex.ToGraphSet());
            Assert.Equal("B", ((TdbGraphRecord)vertex.ToSearchSet()[0]).Name);
            // A query on a subgraph searches only its edges.
            Assert.Equal(1, g.GraphSet.Source(V(g, "A")).Query("NAME=knows").RecordCount);
        }

        [Fact]
        public void FindsPathsAndTheShortest()
        {
            TdbSession s;
            TdbGraph g = Abcd(out s);
            // A to D has two paths: likes then knows (length 2, weight 6), and three knows edges
            // (length 3, weight 4). Restricting to knows, or capping length at 2, leaves one each.
            // From D with the last argument true, both are found.
            TdbGraphPath[] paths = g.GraphSet.FindPaths(V(g, "A"), null, V(g, "D"), 0, false);
            Assert.Equal(new[] { "2:6", "3:4" }, paths.Select(p => p.Length + ":" + p.Weight).OrderBy(x => x));
            Assert.Single(g.GraphSet.FindPaths(V(g, "A"), new[] { "knows" }, V(g, "D"), 0, false));
            Assert.Single(g.GraphSet.FindPaths(V(g, "A"), null, V(g, "D"), 2, false));
            Assert.Equal(2, g.GraphSet.FindPaths(V(g, "D"), null, V(g, "A"), 0, true).Length);

            // Weight decides: the three-edge path weighing 4 wins over the two-edge path weighing
            // 6.
            TdbGraphPath shortest = g.GraphSet.ShortestPath(V(g, "A"), new[] { "likes", "knows" }, V(g, "D"));
            Assert.Equal(new object[] { 3, 4.0 }, new object[] { shortest.Length, shortest.Weight });
            List<string> steps = new List<string>();
            TdbGraphPathVertex v = shortest.StartVertex;
            // The walk follows OutputEdge to each target and stops at the vertex with none, which
            // is D.
            for (; v.OutputEdge != null; v = v.OutputEdge.Target) steps.Add(v.OutputEdge.Name + v.OutputEdge.Weight);
            Assert.Equal(new[] { "knows1", "knows2", "knows1" }, steps);
            Assert.Equal(g.GraphDatabaseName.ToUpper(), v.DatabaseName);
            // While the database is renamed away its design can't be read; once back, the record is read.
            TdbDatabaseDesign d = new TdbDatabaseDesign(s);
            d.Get(v.DatabaseName);
            d.Rename(v.DatabaseName + "X");
            Assert.NotEqual(0, StandIn.Code(() => v.GetRecord(true, true)));
            d.Rename(v.DatabaseName);
            Assert.Equal("D", ((TdbGraphRecord)v.GetRecord(true, true)).Name);
            // With no edges leading from D toward A, no shortest path exists.
            Assert.Null(g.GraphSet.ShortestPath(V(g, "D"), null, V(g, "A")));
        }

        /// <summary>
        /// Records every graph notification, and returns GoOn so that false breaks off the search.
        /// </summary>
        private class Snapshots : TdbNotificationSink
        {
            public readonly List<TdbGraphNotification> Seen = new List<TdbGraphNotification>();
            public bool GoOn = true;

            public Snapshots(TdbSession s) : base(s)
            {
            }

            public override bool OnGraphComforter(TdbGraphNotification detail)
            {
                Seen.Add(detail);
                return GoOn;
            }
        }

        [Fact]
        public void PathSnapshotsReachTheNotificationSink()
        {
            TdbSession s;
            TdbGraph g = Abcd(out s);
            Snapshots sink = new Snapshots(s);
            s.NotificationSink = sink;
            g.SetNotificationType(TdbGraphNotificationType.PATH_SNAPSHOT, true);
            // This A-to-D search produced four snapshots. The first has 2 working paths and no
            // results; the third has 1 working and 2 result paths.
            Assert.Equal(2, g.GraphSet.FindPaths(V(g, "A"), null, V(g, "D"), 0, false).Length);
            Assert.Equal(4, sink.Seen.Count);
            Assert.Equal(new[] { 2, 0 }, new[] { sink.Seen[0].TotalWorkingCount, sink.Seen[0].TotalResultCount });
            Assert.Equal(new[] { 1, 2 }, new[] { sink.Seen[2].WorkingPaths.Length, sink.Seen[2].ResultPaths.Length });
            Assert.Equal("likes", sink.Seen[2].ResultPaths.Single(p => p.Length == 2).StartVertex.OutputEdge.Name);

            // A sink that breaks off ends the search after the first step.
            sink.GoOn = false;
            // The search stops early and returns no paths.
            Assert.Empty(g.GraphSet.FindPaths(V(g, "A"), null, V(g, "D"), 0, false));
            // With snapshots turned off, the same search finds both paths and the sink receives
            // nothing.
            g.SetNotificationType(TdbGraphNotificationType.PATH_SNAPSHOT, false);
            sink.Seen.Clear();
            Assert.Equal(2, g.GraphSet.FindPaths(V(g, "A"), null, V(g, "D"), 0, false).Length);
            Assert.Empty(sink.Seen);
        }

        [Fact]
        public void MistakesAreRefused()
        {
            TdbSession s = m_server.Login(StandIn.Manager, StandIn.ManagerPassword);
            // BOOKS is not a graph database. Each refusal here, including edges between
            // uncommitted records and retyping a vertex, gives -6.
            Assert.Equal(-6, StandIn.Code(() => new TdbGraph(s, "BOOKS")));
            TdbGraph g = new TdbGraph(s, Create(s, "G", true).Name);
            TdbRecord unsaved = new TdbRecord(s);
            Assert.Equal(-6, StandIn.Code(() => g.CreateEdge("knows", unsaved, unsaved, true)));
            TdbGraphRecord v = g.CreateVertex("A", null, true);
            Assert.Equal(-6, StandIn.Code(() => v.GraphRecordType = TdbGraphRecordType.Edge));
        }

        [Fact]
        public void ReadRecordIsChangedAndCommitted()
        {
            TdbSession s;
            TdbGraph g = Abcd(out s);
            // The first likes edge is A→C; its new weight must be visible through a newly opened
            // graph.
            TdbGraphRecord likes = g.GraphSet.Follow("likes", 0)[0];
            likes.Weight = 7;
            likes.Commit();
            Assert.Equal(7.0, new TdbGraph(s, g.GraphDatabaseName).GraphSet.Follow("likes", 0)[0].Weight);
            TdbGraphRecord knows = g.GraphSet.Follow("knows", 0)[0];
            // Retyping an edge read back from the graph is refused the same way as retyping a
            // vertex.
            Assert.Equal(-6, StandIn.Code(() => knows.GraphRecordType = TdbGraphRecordType.Vertex));
        }
    }
}
