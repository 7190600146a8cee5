/*
 * Cluster designs, database access rights, storage locations, the control cache and batch-job
 * reporting are checked here against the shared server fixture. The seeded BOOKS database and
 * SUBJECTS thesaurus serve as cluster members; the cache test shows BOOKS with 7 fields and
 * SUBJECTS among thesaurus names. Tests create clusters under their own names and delete them
 * before logging out, so tests sharing the fixture do not meet each other's objects. Failures are
 * checked by the code the fixture's Code helper returns, mostly against Dispatcher's error
 * constants. Two small sinks record job completions, so the tests can see which reply delivers a
 * finished job and to which listener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using TelraNo.Trip.Obsaria.Control;
using TelraNo.Trip.Obsaria.Database;
using TelraNo.Trip.Obsaria.Session;
using Xunit;

namespace TelraNo.Trip.Obsaria.Tests
{
    public class ClusterAccessTests : IClassFixture<StandIn>
    {
        /// <summary>
        /// The fixture is kept so that tests can log in as different users.
        /// </summary>
        private readonly StandIn m_server;

        public ClusterAccessTests(StandIn server)
        {
            m_server = server;
        }

        private TdbSession Manager()
        {
            // Each call makes a new manager login, which the test logs out at its end.
            return m_server.Login(StandIn.Manager, StandIn.ManagerPassword);
        }

        // Puts a new cluster of the given databases and fetches it back.
        private static TdbDatabaseClusterDesign NewCluster(TdbSession session, string name, string comment, params string[] members)
        {
            TdbDatabaseClusterDesign cluster = new TdbDatabaseClusterDesign(session);
            foreach (string member in members) cluster.Add(member);
            cluster.Description = comment;
            // Put(name) stores the cluster and Get(name) reads it back, so the object holds what
            // the server kept.
            cluster.Put(name);
            cluster.Get(name);
            return cluster;
        }

        [Fact]
        public void ClusterIsEditedRenamedCopiedAndDeleted()
        {
            TdbSession session = Manager();
            TdbDatabaseClusterDesign cluster = NewCluster(session, "LIBRARY", "Library", "BOOKS", "SUBJECTS");
            Assert.Equal(2, cluster.Members.Count);
            Assert.Equal("Library", cluster.Description);
            Assert.True(cluster.IsOwner);

            // A lowercase name still removes the SUBJECTS member, as the next assertions show.
            cluster.Remove("subjects");
            cluster.Description = "Books only";
            // Put and Get without a name act on the name given at creation.
            cluster.Put();
            cluster.Get();
            Assert.Equal("BOOKS", Assert.Single(cluster.Members).Name);
            Assert.Equal("Books only", cluster.Description);

            // Later operations act on the new name.
            cluster.Rename("SHELF");
            TdbControlObject copy = new TdbControlObject(), clone = new TdbControlObject();
            // Copy and DeepCopy fill in the TdbControlObject they are given with the new object's
            // details.
            cluster.Copy("SHELF_COPY", copy);
            cluster.DeepCopy("SHELF_CLONE", clone);
            Assert.Equal("SHELF_COPY", copy.Name);
            Assert.True(clone.IsCluster);

            // The owner of a database holds all rights on it.
            cluster.ChangeMgr("BOB");
            TdbDatabaseAccess bob = new TdbDatabaseAccess(session);
            bob.Get("BOOKS", "BOB");
            Assert.Equal(TdbAccessRights.All, bob.WriteAccess);
            cluster.ChangeMgr(StandIn.Manager, "BOB");
            bob.Get("BOOKS", "BOB");
            Assert.Equal(TdbAccessRights.None, bob.WriteAccess);

            cluster.Delete();
            cluster.Delete("SHELF_COPY");
            cluster.Delete("SHELF_CLONE");
            // All three clusters are deleted, so getting the renamed one fails with ErrNotFound.
            Assert.Equal(XpiServer.Dispatcher.ErrNotFound, StandIn.Code(() => cluster.Get("SHELF")));

            // A new cluster put under a name goes on under it.
            TdbDatabaseClusterDesign fresh = new TdbDatabaseClusterDesign(session);
            fresh.Add("BOOKS");
            fresh.Put("FRESH");
            fresh.Add("SUBJECTS");
            // This Put takes no name yet stores under FRESH, the name the first Put used, and the
            // second member shows in the Get.
            fresh.Put();
            fresh.Get();
            Assert.Equal(2, fresh.Members.Count);
            fresh.Delete();
            session.Logout();
        }

        [Fact]
        public void ClusterIsExportedAndImported()
        {
            TdbSession session = Manager();
            TdbDatabaseClusterDesign cluster = NewCluster(session, "EXPORTED", "Exported", "BOOKS");
            string file = Path.GetTempFileName();
            try
            {
                cluster.Export(file, Encoding.UTF8);
                TdbDatabaseClusterDesign imported = new TdbDatabaseClusterDesign(session);
                // Importing under a new name gives a cluster of that name, whatever name the file
                // was exported under.
                imported.Import(file, "IMPORTED");
                Assert.Equal("IMPORTED", imported.ControlObject.Name);
                // A plain import does not overwrite, an update does.
                Assert.Equal(XpiServer.Dispatcher.ErrExists, StandIn.Code(() => imported.Import(file, "IMPORTED")));
                cluster.Add("SUBJECTS");
                cluster.Put();
                cluster.Export(file, Encoding.UTF8);
                // ImportUpdate replaces IMPORTED with the re-exported cluster, which now has two
                // members and still has the description "Exported".
                imported.ImportUpdate(file, "IMPORTED");
                imported.Get("IMPORTED");
                Assert.Equal(2, imported.Members.Count);
                Assert.Equal("Exported", imported.Description);
                imported.Delete();
                cluster.Delete();
            }
            finally
            {
                File.Delete(file);
            }
            session.Logout();
        }

        [Fact]
        public void MemberDesignsAndCommonFields()
        {
            TdbSession session = Manager();
            TdbDatabaseDesign articles = new TdbDatabaseDesign(session);
            foreach (string[] field in new[] { new[] { "TITLE", "PHRASE" }, new[] { "AUTHOR", "TEXT" } })
            {
                TdbFieldDesign design = new TdbFieldDesign();
                design.Name = field[0];
                design.Type = field[1];
                articles.AddField(design);
            }
            // ARTICLES has two fields, TITLE as PHRASE and AUTHOR as TEXT.
            articles.Put("ARTICLES");
            TdbDatabaseClusterDesign cluster = NewCluster(session, "READING", "", "BOOKS", "ARTICLES");

            IList<TdbDatabaseDesign> designs = cluster.GetMemberDesigns();
            // Member designs come back in the order the members were added.
            Assert.Equal(new[] { "BOOKS", "ARTICLES" }, new[] { designs[0].Name, designs[1].Name });
            Assert.Equal(new[] { 7, 2 }, new[] { designs[0].FieldCount, designs[1].FieldCount });
            // AUTHOR is in both, but as fields of different types.
            Assert.Equal("TITLE", Assert.Single(cluster.GetCommonFields()).Name);

            cluster.Delete();
            articles.Delete("ARTICLES");
            session.Logout();
        }

        [Fact]
        public void UserAndGroupRightsAreSetAndListed()
        {
            TdbSession session = Manager();
            // The access object is bound to BOOKS here, so Get needs only the user name.
            TdbDatabaseAccess alice = new TdbDatabaseAccess(session, new TdbControlObject("BOOKS", TdbControlObjectType.Base));
            alice.Get(StandIn.User);
            Assert.Equal(TdbAccessRights.None, alice.ReadAccess);
            alice.ReadAccess = TdbAccessRights.Selected;
            // ReadFields lists field numbers, and ReadScope is a query-like restriction kept as
            // text.
            alice.ReadFields = new[] { 2, 3 };
            alice.ReadScope = "PAGES>100";
            alice.Put();
            TdbDatabaseAccess group = new TdbDatabaseAccess(session);
            // "public" is a group; it is read and put through the same TdbDatabaseAccess type as a
            // user.
            group.Get("BOOKS", "public");
            group.ReadAccess = TdbAccessRights.All;
            group.WriteScope = "AUTHOR=X";
            group.Put();

            // The user reads her own rights.
            TdbSession user = m_server.Login(StandIn.User, StandIn.UserPassword);
            // A plain user may read their own rights, unlike those of others, as the next test
            // shows.
            TdbDatabaseAccess own = new TdbDatabaseAccess(user);
            own.Get("BOOKS", StandIn.User);
            Assert.Equal(TdbAccessRights.Selected, own.ReadAccess);
            Assert.Equal(new[] { 2, 3 }, own.ReadFields);
            Assert.Equal("PAGES>100", own.ReadScope);
            Assert.Equal(TdbAccessRights.None, own.WriteAccess);
            // The group's rights are read back on the manager's object to confirm both the read
            // and write parts were stored.
            group.Get("BOOKS", "public");
            Assert.Equal(TdbAccessRights.All, group.ReadAccess);
            Assert.Equal("AUTHOR=X", group.WriteScope);

            TdbDatabaseAccessList holders = new TdbDatabaseAccessList(session, "BOOKS");
            Assert.True(holders.Contains(StandIn.User, TdbControlObjectType.User));
            Assert.True(holders.Contains("public", TdbControlObjectType.Group));
            // BOOKS appears in the public access list once the public group holds rights on it.
            Assert.True(new TdbPublicAccessList(session).Contains("BOOKS"));

            // Cleared rights are put, so they are revoked.
            TdbDatabaseAccess revoke = new TdbDatabaseAccess(session);
            revoke.Get("BOOKS", StandIn.User);
            // Clear followed by Put revokes the rights: afterwards ReadAccess is None and
            // ReadScope is empty.
            revoke.Clear();
            revoke.Put();
            own.Get("BOOKS", StandIn.User);
            Assert.Equal(TdbAccessRights.None, own.ReadAccess);
            Assert.Equal("", own.ReadScope);
            user.Logout();
            session.Logout();
        }

        [Fact]
        public void OnlyManagersSetRightsAndOnlyOnExistingFields()
        {
            TdbSession user = m_server.Login(StandIn.User, StandIn.UserPassword);
            TdbDatabaseAccess access = new TdbDatabaseAccess(user);
            access.Get("BOOKS", StandIn.User);
            access.WriteAccess = TdbAccessRights.All;
            // Without manager rights, both putting rights and reading another user's rights fail
            // with ErrNoRights.
            Assert.Equal(XpiServer.Dispatcher.ErrNoRights, StandIn.Code(() => access.Put()));
            Assert.Equal(XpiServer.Dispatcher.ErrNoRights, StandIn.Code(() => access.Get("BOOKS", StandIn.Manager)));
            user.Logout();

            TdbSession session = Manager();
            TdbDatabaseAccess bob = new TdbDatabaseAccess(session);
            bob.Get("BOOKS", "BOB");
            bob.WriteAccess = TdbAccessRights.Selected;
            bob.WriteFields = new[] { 99 };
            // Field 99 does not exist in BOOKS, so the Put fails with ErrNotFound.
            Assert.Equal(XpiServer.Dispatcher.ErrNotFound, StandIn.Code(() => bob.Put()));
            bob.Get("BOOKS", "BOB");
            // The failed Put stored nothing, so the write access is still None.
            Assert.Equal(TdbAccessRights.None, bob.WriteAccess);
            session.Logout();
        }

        [Fact]
        public void LocationsForFileManagersOnly()
        {
            TdbSession bob = m_server.Login("BOB", "builder");
            TdbLocations locations = new TdbLocations(bob);
            // Three location names are expected, in this order.
            Assert.Equal(new[] { "SYSDATA", "TEAMDATA", "USERDATA" }, locations.LocationNames);
            Assert.Equal("/srv/tdb/team", locations.GetLocationPath("TEAMDATA"));
            // A name at two levels takes the higher level's path.
            Assert.Equal("/srv/tdb/team/users", locations.GetLocationPath("USERDATA"));
            bob.Logout();

            TdbSession user = m_server.Login(StandIn.User, StandIn.UserPassword);
            // A user who is not a file manager cannot build TdbLocations at all and gets -999.
            Assert.Equal(-999, StandIn.Code(() => new TdbLocations(user)));
            user.Logout();
        }

        [Fact]
        public void ControlCacheLoadsInBulkAndOneByOne()
        {
            TdbSession session = Manager();
            TdbDatabaseClusterDesign cluster = NewCluster(session, "CACHED", "", "BOOKS", "SUBJECTS");
            TdbControlCacheManager cache = session.ControlCacheManager;
            // The session hands out one cache manager, not a new one on each access.
            Assert.Same(cache, session.ControlCacheManager);
            Assert.True(session.SupportsFeature(TdbTripFeature.BulkDatabaseDesignFetch));
            // Bulk and one-by-one loading must give the same answers.
            foreach (bool bulk in new[] { true, false })
            {
                cache.Load(bulk);
                Assert.Contains("BOOKS", cache.GetDatabaseNames());
                Assert.Contains("SUBJECTS", cache.GetThesaurusNames());
                Assert.Contains("CACHED", cache.GetClusterNames());
                // Lookups ignore case: "books" finds the BOOKS design with its 7 fields.
                Assert.Equal(7, cache.GetDatabaseDesign("books").FieldCount);
                Assert.Equal(2, cache.GetClusterDesign("CACHED").Members.Count);
                Assert.Equal(TdbAccessRights.All, cache.GetDatabaseAccess("BOOKS").ReadAccess);
                // Both spellings return the very same cached object, so formats are fetched once
                // per database, whatever the case of the name.
                Assert.Same(cache.GetOutputFormats("BOOKS"), cache.GetOutputFormats("books"));
                Assert.Same(cache.GetProcedureList(), cache.GetProcedureList());
            }
            cluster.Delete();
            session.Logout();
        }

        private class TaskSink : TdbBackgroundTaskSink
        {
            /// <summary>
            /// This counts the calls to TaskCompleted, which shows how often a finished task
            /// reached this sink.
            /// </summary>
            public int Completed;

            public TaskSink(TdbSession session) : base(session)
            {
            }

            public override void TaskCompleted()
            {
                Completed++;
            }
        }

        private class ResultSink : TdbJobResultSink
        {
            /// <summary>
            /// Every result handed to the session's job result sink is kept here, in arrival order.
            /// </summary>
            public readonly List<TdbJobResult> Results = new List<TdbJobResult>();

            public void CompletedJob(TdbJobResult result)
            {
                Results.Add(result);
            }
        }

        private static int SubmitIndexJob(TdbSession session)
        {
            TdbDatabaseDesign books = new TdbDatabaseDesign(session, new TdbControlObject("BOOKS", TdbControlObjectType.Base));
            // The returned job id must be positive for the submit to count as accepted.
            return books.SubmitBatchJob(TdbBatchJobType.INDEX, null);
        }

        [Fact]
        public void FinishedBatchJobReachesThePollingSinkAndTheResultSink()
        {
            TdbSession session = Manager();
            ResultSink results = new ResultSink();
            session.JobResultSink = results;
            TaskSink tasks = new TaskSink(session);
            int job = SubmitIndexJob(session);
            Assert.True(job > 0);
            // The job is reported with the next reply, not with the one that submitted it.
            Assert.Empty(results.Results);
            // Polling sends the next request, and its reply delivers the finished job to both
            // sinks.
            tasks.Poll();
            Assert.Equal(1, tasks.Completed);
            TdbJobResult result = Assert.Single(results.Results);
            Assert.Equal(job, result.JobId);
            Assert.True(result.HasStatus && result.Success);
            Assert.NotEmpty(result.Message);
            // Messages and Files belong to the base sink, and each holds one entry from the job.
            Assert.Equal(result.Message, Assert.Single(tasks.Messages));
            Assert.Equal(result.Filename, Assert.Single(tasks.Files));
            // Reported once only.
            tasks.Poll();
            // A second poll brings nothing new, so the count stays at one.
            Assert.Equal(1, tasks.Completed);
            session.Logout();
        }

        [Fact]
        public void CompletionGoesOnlyToTheTransactionThatReceivedIt()
        {
            TdbSession session = Manager();
            ResultSink results = new ResultSink();
            session.JobResultSink = results;
            TaskSink tasks = new TaskSink(session);
            int job = SubmitIndexJob(session);
            TdbDatabaseAccess access = new TdbDatabaseAccess(session);
            // This unrelated request receives the job's completion with its reply.
            access.Get("BOOKS", StandIn.Manager);
            Assert.Equal(job, Assert.Single(results.Results).JobId);
            tasks.Poll();
            // The completion already went to the result sink with that reply, so the poll
            // afterwards finds nothing.
            Assert.Equal(0, tasks.Completed);
            Assert.Empty(tasks.Messages);
            session.Logout();
        }

        [Fact]
        public void ResolvedClusterIsNotPut()
        {
            TdbSession session = Manager();
            TdbDatabaseClusterDesign cluster = NewCluster(session, "RESOLVED", "", "BOOKS");
            // Get(true) fetches the cluster in resolved form, and Put is then refused with -8.
            cluster.Get(true);
            cluster.Add("SUBJECTS");
            Assert.Equal(-8, StandIn.Code(() => cluster.Put()));
            cluster.Delete();
            session.Logout();
        }

        [Fact]
        public void ClusterNamesMembersAndOwnersAreChecked()
        {
            TdbSession session = Manager();
            TdbDatabaseClusterDesign cluster = new TdbDatabaseClusterDesign(session);
            cluster.Add("BOOKS");
            cluster.Description = "";
            // The name SUBJECTS is taken by the thesaurus, so the Put fails with ErrExists.
            Assert.Equal(XpiServer.Dispatcher.ErrExists, StandIn.Code(() => cluster.Put("SUBJECTS")));
            cluster.Add("NOSUCHBASE");
            // A member that names no database makes the Put fail with ErrNotFound.
            Assert.Equal(XpiServer.Dispatcher.ErrNotFound, StandIn.Code(() => cluster.Put("CHECKED")));
            cluster = NewCluster(session, "CHECKED", "", "BOOKS");

            TdbSession user = m_server.Login(StandIn.User, StandIn.UserPassword);
            TdbDatabaseClusterDesign theirs = new TdbDatabaseClusterDesign(user);
            theirs.Get("CHECKED");
            // Another user may read the cluster but does not own it, so deleting it fails with
            // ErrNoRights.
            Assert.False(theirs.IsOwner);
            Assert.Equal(XpiServer.Dispatcher.ErrNoRights, StandIn.Code(() => theirs.Delete()));
            user.Logout();
            cluster.Delete();
            session.Logout();
        }
    }
}
