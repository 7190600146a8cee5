/*
 * Exercises the grid API against the StandIn server, which the tests share through an xUnit class
 * fixture. Each test logs in a grid session over HTTP and registers the local host. It then
 * creates, reads back, renames and removes clusters, replica sets, host entries and system
 * properties. Where records are needed, they are first written over TCP to the physical databases
 * BOOKS and SAMPLES, and then a cluster over both is queried through the grid. The helpers run in
 * this order: Grid registers the host that the members made later name, ReplicaSet comes next, and
 * Cluster's second member names that replica set by name. Each refused call is checked by the code
 * StandIn.Code reports for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TelraNo.Trip.Obsaria.Data;
using TelraNo.Trip.Obsaria.Grid;
using TelraNo.Trip.Obsaria.Session;
using Xunit;
using XpiServer;

namespace TelraNo.Trip.Obsaria.Tests
{
    public class GridTests : IClassFixture<StandIn>
    {
        /// <summary>
        /// Loopback address that Grid registers as a host; every replica set and cluster member the
        /// helpers make names it.
        /// </summary>
        private const string Here = "127.0.0.1";
        private readonly StandIn m_server;

        public GridTests(StandIn server)
        {
            m_server = server;
        }

        /// <summary>
        /// Logs in over the fixture's HTTP port, then puts a host entry for Here with the fixture's
        /// TCP port and a timeout of 30. Members made later that name Here then refer to a
        /// registered host.
        /// </summary>
        private TdbSession Grid()
        {
            TdbSession s = new TdbGridSession(StandIn.Host, m_server.HttpPort);
            s.Login(StandIn.Manager, StandIn.ManagerPassword);
            new TdbGridHost(s, Here) { Port = m_server.TcpPort, Timeout = 30 }.Put();
            return s;
        }

        /// <summary>
        /// Creates the replica set with the comment Copies before adding members, one per given
        /// database on Here. Put stores it only after all members are added.
        /// </summary>
        private static TdbGridReplicaSet ReplicaSet(TdbSession s, string name, params string[] bases)
        {
            TdbGridReplicaSet set = new TdbGridReplicaSet(s);
            set.Create(name, "Copies");
            foreach (string b in bases) set.Add(new TdbGridReplicaSetMember(Here, b));
            set.Put();
            return set;
        }

        /// <summary>
        /// Adds the members first (one physical database on Here and one replica set by name), then
        /// calls Create with the comment Two shards, and then Put. This is the reverse of the order
        /// ReplicaSet uses.
        /// </summary>
        private static TdbGridCluster Cluster(TdbSession s, string name, string physical, string replicaSet)
        {
            TdbGridCluster cluster = new TdbGridCluster(s);
            cluster.Add(new TdbGridClusterMember(Here, physical));
            cluster.Add(new TdbGridClusterMember(replicaSet));
            cluster.Create(name, "Two shards");
            cluster.Put();
            return cluster;
        }

        [Fact]
        public void LoginAndLogout()
        {
            TdbSession s = new TdbGridSession(StandIn.Host, m_server.HttpPort);
            s.Login(StandIn.Manager, StandIn.ManagerPassword);
            Assert.Equal(TdbInterfaceType.GRID, s.SessionType);
            new TdbGridSysProps(s).Get();
            s.Logout();
            // After Logout, the same call is expected to fail with the dispatcher's not-logged-in
            // code.
            Assert.Equal(Dispatcher.ErrNotLoggedIn, StandIn.Code(() => new TdbGridSysProps(s).Get()));
        }

        [Fact]
        public void Clusters()
        {
            TdbSession s = Grid();
            ReplicaSet(s, "RS_C", "SAMPLES");
            TdbGridCluster made = Cluster(s, "GC", "BOOKS", "RS_C");
            // After Put, the cluster's control object has the proxy cluster type.
            Assert.Equal(TdbControlObjectType.ProxyCluster, made.ControlObject.ObjectType);

            // A fresh object addressed only by Name reads the stored comment and members, so the
            // checks test what the server kept rather than what made holds.
            TdbGridCluster cluster = new TdbGridCluster(s) { Name = "GC" };
            cluster.Get();
            Assert.Equal("Two shards", cluster.Comment);
            Assert.True(cluster.Contains(new TdbGridClusterMember(Here, "BOOKS")));
            // Members keep the order they were added in, so index 1 is the replica set member
            // RS_C.
            Assert.True(cluster.Contains(new TdbGridClusterMember("RS_C")) && cluster.Members[1].IsReplicaSet);
            // A second Get reads the members again in place of those held.
            cluster.Get();
            Assert.Equal(2, cluster.Members.Count);
            // Adding JOURNAL to made and putting again grows the stored cluster from 2 to 3
            // members, read through a new object.
            made.Add(new TdbGridClusterMember(Here, "JOURNAL"));
            made.Put();
            TdbGridCluster again = new TdbGridCluster(s) { Name = "GC" };
            again.Get();
            Assert.Equal(3, again.Members.Count);

            // Rename changes the local Name at once, and a list built afterwards holds only the
            // new name.
            made.Rename("GC2");
            Assert.Equal("GC2", made.Name);
            TdbGridClusterList list = new TdbGridClusterList(s);
            Assert.True(list.Contains("GC2", TdbControlObjectType.ProxyCluster) && !list.Contains("GC"));
            made.Remove();
            // The list is reread after Remove before checking that GC2 is gone.
            list.Refresh();
            Assert.False(list.Contains("GC2"));
        }

        [Fact]
        public void Hosts()
        {
            TdbSession s = Grid();
            // Registers a second host, localhost, with its own ini file, port 7001 and timeout 20,
            // alongside the one Grid put for Here.
            TdbGridHost host = new TdbGridHost(s, "localhost") { IniFile = "grid.ini", Port = 7001, Timeout = 20 };
            host.Put();
            // Create alone makes the empty cluster HC. A second object addressed only by Name then
            // adds a member and puts it, without a Get first.
            new TdbGridCluster(s).Create("HC", "");
            TdbGridCluster cluster = new TdbGridCluster(s) { Name = "HC" };
            cluster.Add(new TdbGridClusterMember("localhost", "BOOKS"));
            cluster.Put();

            TdbGridHost back = new TdbGridHost(s, "localhost");
            back.Get();
            // Get is called twice, so the equal fields and the single publication below show that
            // a repeated read does not duplicate anything.
            back.Get();
            Assert.Equal(new object[] { "grid.ini", 7001, 20 }, new object[] { back.IniFile, back.Port, back.Timeout });
            // The cluster member localhost/BOOKS shows up on the host as one publication of BOOKS
            // in HC.
            Assert.Equal(new TdbGridHostPublication("BOOKS", "HC"), Assert.Single(back.Publications));
            Assert.True(new TdbGridHostList(s).Contains("localhost", TdbControlObjectType.Host));
            back.Remove();
            Assert.False(new TdbGridHostList(s).Contains("localhost"));
            // After Remove, Get on the same object is expected to fail with the not-found code.
            Assert.Equal(Dispatcher.ErrNotFound, StandIn.Code(back.Get));
        }

        [Fact]
        public void ReplicaSets()
        {
            TdbSession s = Grid();
            TdbGridReplicaSet set = ReplicaSet(s, "RS", "BOOKS");
            TdbGridReplicaSet back = new TdbGridReplicaSet(s);
            // Get with a name argument reads the set without Name having been set.
            back.Get("RS");
            Assert.Equal("Copies", back.Comment);
            Assert.True(back.Contains(new TdbGridReplicaSetMember(Here, "BOOKS")));
            set.Add(new TdbGridReplicaSetMember(Here, "SAMPLES"));
            set.Put();
            back = new TdbGridReplicaSet(s) { Name = "RS" };
            back.Get();
            // Read twice, as with hosts, so a count of 2 also shows members are not appended again
            // on each Get.
            back.Get();
            Assert.Equal(2, back.Members.Count);
            // The HashSet check needs members to compare equal by value, because the member built
            // here is a different object from the one read back.
            Assert.Contains(new TdbGridReplicaSetMember(Here, "SAMPLES"), new HashSet<TdbGridReplicaSetMember>(back.Members));

            set.Rename("RS2");
            Assert.Equal("RS2", set.Name);
            Assert.True(new TdbGridReplicaSetList(s).Contains("RS2", TdbControlObjectType.ProxyReplicaSet));
            set.Remove();
            Assert.False(new TdbGridReplicaSetList(s).Contains("RS2"));
        }

        [Fact]
        public void SystemProperties()
        {
            TdbSession s = Grid();
            TdbGridSysProps props = new TdbGridSysProps(s);
            props.Get();
            props.AuthenticationServer = "auth.local";
            props.AnonymousUser = "GUEST";
            props.AnonymousPassword = "guest";
            props.ConsoleLogging = true;
            props.DebugMessages = false;
            // The indexer sets properties by name, including ones with no typed property.
            props["REAPER"] = "600";
            props["TRACE"] = "T";
            // Remove drops REAPER from Properties at once. Unremove brings it back with 600, which
            // the read-back confirms.
            props.Remove("REAPER");
            Assert.False(props.Properties.ContainsKey("REAPER"));
            props.Unremove("REAPER");
            props.Put();
            // The removal of ANONYMOUSPASSWORD and the emptied AnonymousUser take effect on the
            // second Put, and both read back as null.
            props.Remove("ANONYMOUSPASSWORD");
            // An empty or null value removes the property as well.
            props.AnonymousUser = "";
            props["TRACE"] = null;
            props.Put();

            TdbGridSysProps back = new TdbGridSysProps(s);
            back.Get();
            Assert.Equal("auth.local", back.AuthenticationServer);
            Assert.Null(back.AnonymousUser);
            Assert.Null(back.AnonymousPassword);
            Assert.Null(back["TRACE"]);
            Assert.True(back.ConsoleLogging);
            Assert.False(back.DebugMessages);
            // DebugMessages set to false is stored as the property DEBUG with the value F.
            Assert.Equal("F", back["DEBUG"]);
            Assert.Equal("600", back["REAPER"]);
        }

        // Records with the word in BOOKS and SAMPLES, and the grid cluster of both.
        private TdbSession GridRecords(string word, string cluster)
        {
            // Writes three records over TCP: two in BOOKS as phrase field TITLE (one without the
            // word) and one in SAMPLES as text field BODY.
            TdbSession tcp = m_server.Login(StandIn.Manager, StandIn.ManagerPassword);
            foreach (string[] r in new[] { new[] { "BOOKS", "TITLE", word + " computing" }, new[] { "BOOKS", "TITLE", "Other topic" },
                new[] { "SAMPLES", "BODY", "A " + word + " of samples" } })
            {
                TdbRecord rec = new TdbRecord(tcp) { Database = r[0] };
                rec.Head.CreateField(r[1], r[1] == "BODY" ? TdbFieldType.TextField : TdbFieldType.PhraseField).AppendValue(r[2]);
                rec.Commit();
            }
            tcp.Logout();
            // Over a grid session, builds replica set RS_ plus the cluster name holding SAMPLES,
            // then the cluster joining BOOKS with that replica set.
            TdbSession s = Grid();
            ReplicaSet(s, "RS_" + cluster, "SAMPLES");
            Cluster(s, cluster, "BOOKS", "RS_" + cluster);
            return s;
        }

        [Fact]
        public void RecordsThroughTheRouter()
        {
            TdbSession s = GridRecords("grid", "FC");
            // Database names the cluster, so the query runs over both BOOKS and the replica set
            // holding SAMPLES.
            TdbGridRecordSet rs = new TdbGridRecordSet(s) { Query = "grid", Database = "FC" };
            rs.Get();
            // Two records with one hit each; the Other topic record in BOOKS does not match.
            Assert.Equal(2, rs.QueryRecords);
            Assert.Equal(2, rs.QueryHits);
            // The merged records come back with BOOKS first, then SAMPLES.
            Assert.Equal(new[] { "BOOKS", "SAMPLES" }, rs.Records.Select(r => r.Database));
            Assert.Equal("A grid of samples", rs.Records[1].Head["BODY"].ToString());

            // A single grid record is addressed by its physical database and the id taken from the
            // merged set.
            TdbGridRecord rec = new TdbGridRecord(s) { Database = "SAMPLES", RecordId = rs.Records[1].RecordId };
            rec.Get();
            Assert.Equal("A grid of samples", rec.Head["BODY"].ToString());
            // Commit and Delete on a grid record are both expected to fail with NOT_ALLOWED.
            Assert.Equal(TdbError.NOT_ALLOWED, StandIn.Code(rec.Commit));
            Assert.Equal(TdbError.NOT_ALLOWED, StandIn.Code(rec.Delete));
        }

        [Fact]
        public void RouterFetchTakesTheRangeOfTheMergedRecords()
        {
            TdbSession s = GridRecords("mesh", "MC");
            // From and To both 2 select only the second merged record, the SAMPLES one. Its
            // Ordinal keeps its place of 2, and QueryRecords still counts both.
            TdbGridRecordSet rs = new TdbGridRecordSet(s) { Query = "mesh", Database = "MC", From = 2, To = 2 };
            rs.Get();
            TdbRecord only = Assert.Single(rs.Records);
            Assert.Equal(new object[] { "SAMPLES", 2, 2 }, new object[] { only.Database, only.Ordinal, rs.QueryRecords });
            // With a physical database name, the grid query is limited to that database's single
            // match.
            rs = new TdbGridRecordSet(s) { Query = "mesh", Database = "BOOKS" };
            rs.Get();
            Assert.Equal("BOOKS", Assert.Single(rs.Records).Database);
        }

        [Fact]
        public void GridObjectsNeedAGridSession()
        {
            TdbSession tcp = m_server.Login(StandIn.Manager, StandIn.ManagerPassword);
            // Grid objects are refused with a TCP session as soon as they are constructed, while a
            // plain record is refused with a grid session only on Commit.
            Assert.Equal(TdbError.UNSUPPORTED, StandIn.Code(() => new TdbGridCluster(tcp)));
            Assert.Equal(TdbError.UNSUPPORTED, StandIn.Code(() => new TdbGridRecordSet(tcp)));
            Assert.Equal(TdbError.UNSUPPORTED, StandIn.Code(() => new TdbRecord(Grid()) { Database = "BOOKS" }.Commit()));
            tcp.Logout();
        }

        [Fact]
        public void MistakesAreRefusedBeforeSending()
        {
            TdbSession s = Grid();
            // An empty or null name is refused with INVALID_ARGUMENT by Create itself.
            Assert.Equal(TdbError.INVALID_ARGUMENT, StandIn.Code(() => new TdbGridCluster(s).Create("", "comment")));
            Assert.Equal(TdbError.INVALID_ARGUMENT, StandIn.Code(() => new TdbGridReplicaSet(s).Create(null, null)));
        }
    }
}
