/*
 * Tests TdbDatabaseDesign against the StandIn server. A design is built locally and sent with Put,
 * then read back with Get, and its parts are changed with PutProperties, PutField, PutFieldGroup
 * and the Remove calls. Other tests cover validation, status, copy, rename, ownership handover,
 * delete, export and import, foreign keys, loading and indexing, batch jobs, diagnosis,
 * compression, and the flags that exclude each other. Most tests log in as BOB, and each test
 * works on databases under its own names, mostly made through Create. Refused calls are read as
 * codes through StandIn.Code, and several tests reread the design to confirm that a refusal
 * changed nothing.
 */
using System;
using System.IO;
using System.Linq;

using TelraNo.Trip.Obsaria.Data;
using TelraNo.Trip.Obsaria.Database;
using TelraNo.Trip.Obsaria.Session;
using Xunit;
using XpiServer;

namespace TelraNo.Trip.Obsaria.Tests
{
    /// <summary>
    /// xUnit shares one StandIn across the tests of this class.
    /// </summary>
    public class DatabaseDesignTests : IClassFixture<StandIn>
    {
        private readonly StandIn m_server;

        public DatabaseDesignTests(StandIn server)
        {
            m_server = server;
        }

        // BOB is a file manager: he may create databases.
        private TdbSession Login(string user = "BOB", string password = "builder")
        {
            return m_server.Login(user, password);
        }

        /// <summary>
        /// Only the name and the type string are set. The server assigns field numbers on Put.
        /// </summary>
        private static TdbFieldDesign Field(string name, string type)
        {
            TdbFieldDesign field = new TdbFieldDesign();
            field.Name = name;
            field.Type = type;
            return field;
        }

        /// <summary>
        /// The design is read by name from the server, and a missing database makes Get fail with
        /// ErrNotFound.
        /// </summary>
        private static TdbDatabaseDesign Get(TdbSession session, string name)
        {
            TdbDatabaseDesign design = new TdbDatabaseDesign(session);
            design.Get(name);
            return design;
        }

        // Creates a database with fields "NAME:TYPE" and returns it as read back.
        private static TdbDatabaseDesign Create(TdbSession session, string name, params string[] fields)
        {
            TdbDatabaseDesign design = new TdbDatabaseDesign(session);
            design.Name = name;
            // Each spec is split on ':' into name and type, so a spec without a colon throws when
            // index 1 is read.
            foreach (string f in fields) design.AddField(Field(f.Split(':')[0], f.Split(':')[1]));
            design.Put();
            // Returning the design as read back gives the caller the field numbers the server
            // assigned.
            return Get(session, name);
        }

        // A load file: one FIELD=value per line, records apart by a blank line.
        private static string Records(params string[] records)
        {
            // GetTempFileName creates an empty file that WriteAllText then overwrites. Records are
            // joined by a blank line, and a record may hold several lines joined by "\n".
            string path = Path.GetTempFileName();
            File.WriteAllText(path, string.Join("\n\n", records));
            return path;
        }

        [Fact]
        public void CreateWithFieldsAndGroupsThenGetItBack()
        {
            TdbSession s = Login();
            TdbDatabaseDesign d = new TdbDatabaseDesign(s);
            d.Name = "NOVELS";
            d.Description = "Novels";
            d.AddField(Field("TITLE", "PHRASE"));
            d.AddField(Field("BODY", "TEXT"));
            d.AddField(Field("YEAR", "INTEGER"));
            d.RecordNameField = "TITLE";
            TdbFieldGroupDesign group = new TdbFieldGroupDesign();
            group.GroupName = "HEAD";
            group.GroupType = TdbFieldGroupDesign.Type.Tuple;
            group.Fields = new[] { "TITLE", "YEAR" };
            d.FieldGroups = new[] { group };
            TdbTextSeparators rules = d.IndexingRules;
            rules.IgnoreCharacters = "-";
            rules.SentenceCheckRequired = true;
            // The changed rules are assigned back to the design so that Put sends them.
            d.IndexingRules = rules;
            d.Put();
            // After Put, the owner is the session's user.
            Assert.Equal("BOB", d.OwnerName);

            TdbDatabaseDesign back = Get(s, "NOVELS");
            Assert.True(back.IsOwner);
            Assert.Equal("Novels", back.Description);
            Assert.Equal("TITLE", back.RecordNameField);
            // The BAF file name is the database name in lower case with .baf.
            Assert.Equal("novels.baf", back.BafFile);
            // Numbers run 1, 2, 3 in the order the fields were added, and the type string INTEGER
            // maps to IntegerField.
            Assert.Equal(new[] { 1, 2, 3 }, back.Fields.Select(f => f.Number));
            Assert.Equal(TdbFieldType.IntegerField, back["YEAR"].TypeId);
            TdbFieldGroupDesign head = back.GetFieldGroupByName("HEAD");
            Assert.Equal(TdbFieldGroupDesign.Type.Tuple, head.GroupType);
            Assert.Equal(new[] { "TITLE", "YEAR" }, head.Fields);
            Assert.Equal("-", back.IndexingRules.IgnoreCharacters);
            Assert.True(back.IndexingRules.SentenceCheckRequired);
        }

        [Fact]
        public void ChangeFieldsAndGroupsAndValidate()
        {
            TdbSession s = Login();
            TdbDatabaseDesign d = Create(s, "CHANGES", "TITLE:PHRASE", "YEAR:INTEGER");
            d.Description = "changed";
            // Only the changed description is sent here, before NOTE and group G are added locally
            // and sent by Put.
            d.PutProperties();
            d.AddField(Field("NOTE", "TEXT"));
            TdbFieldGroupDesign group = new TdbFieldGroupDesign();
            group.GroupName = "G";
            group.Fields = new[] { "TITLE" };
            d.FieldGroups = new[] { group };
            d.Put();
            // Reading again learns the numbers the server gave; nothing is read twice.
            d.Get();
            // TITLE, YEAR and NOTE make three fields once the design is read again.
            Assert.Equal(3, d.FieldCount);
            TdbFieldDesign year = d["YEAR"];
            year.Description = "Year of issue";
            // PutField sends one changed field without a full Put.
            d.PutField(year);
            d.RemoveField(d["NOTE"]);
            TdbFieldGroupDesign g = d.GetFieldGroupByName("G");
            g.Fields = new[] { "TITLE", "YEAR" };
            // PutFieldGroup replaces the group's field list, here with two fields.
            d.PutFieldGroup(g);
            // A field in a group stays.
            Assert.Equal(Dispatcher.ErrBadDesign, StandIn.Code(() => d.RemoveField(d["TITLE"])));

            TdbDatabaseDesign check = Get(s, "CHANGES");
            // Fields of the same number are equal, also as hash keys.
            Assert.Single(new[] { d["YEAR"], check["YEAR"] }.Distinct());
            Assert.Equal("changed", check.Description);
            Assert.Equal("Year of issue", check["YEAR"].Description);
            // The indexer returns null for a field name the design does not have.
            Assert.Null(check["NOTE"]);
            Assert.Equal(2, check.GetFieldGroupByName("G").FieldCount);
            d.RemoveFieldGroup(g);
            // RemoveFieldGroup takes effect on the server, so a fresh read shows no groups.
            Assert.Equal(0, Get(s, "CHANGES").FieldGroupCount);

            d.ValidateField(Field("SUMMARY", "TEXT"));
            // Validation passes silently for a new name, fails with ErrExists for a taken name and
            // with ErrBadDesign for a name with a space.
            Assert.Equal(Dispatcher.ErrExists, StandIn.Code(() => d.ValidateField(Field("TITLE", "TEXT"))));
            Assert.Equal(Dispatcher.ErrBadDesign, StandIn.Code(() => d.ValidateField(Field("BAD NAME", "TEXT"))));
            // Ranges and single values may be mixed in an integer restriction.
            d.ValidateRestriction((int)TdbFieldType.IntegerField, "1..10,20", false, false);
            // A file-reference restriction with an extension list is accepted on a phrase field.
            d.ValidateRestriction((int)TdbFieldType.PhraseField, "pdf,txt", false, true);
            // Validation only checks, so SUMMARY never reaches the design.
            Assert.Null(Get(s, "CHANGES")["SUMMARY"]);
        }

        /// <summary>
        /// A reversed range, month 13 and an unclosed pattern are each refused. A valid pattern on
        /// an integer field and a file reference on a text field are also refused, so the field
        /// type limits which kinds are allowed.
        /// </summary>
        [Theory]
        [InlineData(TdbFieldType.IntegerField, "10..1", false, false)]
        [InlineData(TdbFieldType.DateField, "2024-13-01", false, false)]
        [InlineData(TdbFieldType.PhraseField, "[a-", true, false)]
        [InlineData(TdbFieldType.IntegerField, "[0-9]+", true, false)]
        [InlineData(TdbFieldType.TextField, "pdf", true, true)]
        public void BadRestrictionsAreRefused(TdbFieldType type, string restriction, bool pattern, bool fileref)
        {
            // No database name is set, since validation needs only the session.
            TdbDatabaseDesign d = new TdbDatabaseDesign(Login());
            Assert.Equal(Dispatcher.ErrBadDesign, StandIn.Code(() => d.ValidateRestriction((int)type, restriction, pattern, fileref)));
        }

        [Fact]
        public void StatusReportsCountsAndState()
        {
            TdbSession s = Login();
            TdbDatabaseDesign d = Create(s, "STATE", "TITLE:PHRASE");
            // Load adds two records without indexing them.
            d.Load(Records("TITLE=a", "TITLE=b"));
            TdbDatabaseDesign st = new TdbDatabaseDesign(s);
            st.Status("STATE");
            Assert.Equal(2, st.RecordCount);
            Assert.NotEqual("", st.LastUpdate);
            // LastUpdate is set by the load, while LastIndex stays an empty string until the first
            // index.
            Assert.Equal("", st.LastIndex);
            d.Index(false, false);
            // LoadAndIndex adds the third record and indexes it on top of the existing index.
            d.LoadAndIndex(Records("TITLE=c"));
            st.Status("STATE");
            Assert.Equal(3, st.RecordCount);
            Assert.NotEqual("", st.LastIndex);
            // Indexing onto an existing index leaves BIF and VIF to compress.
            Assert.True(st.BifNeedsDefrag && st.VifNeedsDefrag && st.DatabaseNeedsDefrag);
            // Only the index files and the database are flagged, not the BAF.
            Assert.False(st.BafNeedsDefrag);
        }

        [Fact]
        public void CopyCloneRenameHandOverAndDelete()
        {
            TdbSession s = Login();
            TdbDatabaseDesign d = Create(s, "ORIG", "TITLE:PHRASE");
            d.Load(Records("TITLE=a"));
            TdbControlObject copy = new TdbControlObject(), clone = new TdbControlObject();
            // Copy takes only the design, so ORIGCOPY has one field and no records. DeepCopy also
            // takes the record, so ORIGCLONE has one.
            d.Copy("ORIGCOPY", copy);
            d.DeepCopy("ORIGCLONE", clone);
            Assert.Equal("ORIGCOPY", copy.Name);
            Assert.Equal("BOB", clone.Owner);
            TdbDatabaseDesign c = Get(s, "ORIGCOPY");
            Assert.Equal(1, c.FieldCount);
            Assert.Equal(0, c.RecordCount);
            Assert.Equal(1, Get(s, "ORIGCLONE").RecordCount);
            // Copying onto a name already in use fails with ErrExists.
            Assert.Equal(Dispatcher.ErrExists, StandIn.Code(() => d.Copy("ORIGCLONE", copy)));

            // Rename also updates the design's own Name, and the old name is no longer found.
            d.Rename("RENAMED");
            Assert.Equal("RENAMED", d.Name);
            Assert.Equal(Dispatcher.ErrNotFound, StandIn.Code(() => Get(s, "ORIG")));
            // After ChangeMgr, BOB is no longer the owner, so his Delete is refused and only the
            // manager can delete.
            d.ChangeMgr(StandIn.Manager);
            TdbDatabaseDesign view = Get(s, "RENAMED");
            Assert.False(view.IsOwner);
            Assert.Equal(StandIn.Manager, view.OwnerName);
            Assert.Equal(Dispatcher.ErrNoRights, StandIn.Code(() => d.Delete()));
            new TdbDatabaseDesign(Login(StandIn.Manager, StandIn.ManagerPassword)).Delete("RENAMED");
            Assert.Equal(Dispatcher.ErrNotFound, StandIn.Code(() => Get(s, "RENAMED")));
        }

        [Fact]
        public void ExportThenImportAndImportUpdate()
        {
            TdbSession s = Login();
            TdbDatabaseDesign d = Create(s, "EXPO", "TITLE:PHRASE", "YEAR:INTEGER");
            string file = Path.GetTempFileName();
            d.Export(file);
            TdbDatabaseDesign imp = new TdbDatabaseDesign(s);
            // Import creates IMPO from the exported design and reports the new name in
            // ControlObject.
            imp.Import(file, "IMPO");
            Assert.Equal("IMPO", imp.ControlObject.Name);
            Assert.Equal(new[] { "TITLE", "YEAR" }, Get(s, "IMPO").Fields.Select(f => f.Name));
            // Importing again under the same name fails with ErrExists.
            Assert.Equal(Dispatcher.ErrExists, StandIn.Code(() => imp.Import(file, "IMPO")));

            d.AddField(Field("NOTE", "TEXT"));
            d.Put();
            d.Export(file);
            // ImportUpdate applies the re-exported design, which now has NOTE, to the imported
            // database IMPO.
            imp.ImportUpdate(file);
            Assert.Equal(new[] { "TITLE", "YEAR", "NOTE" }, Get(s, "IMPO").Fields.Select(f => f.Name));
        }

        [Fact]
        public void ForeignKeysAreAddedKeptAndDeleted()
        {
            TdbSession s = Login();
            Create(s, "AUTHORS", "NAME:PHRASE");
            TdbDatabaseDesign works = Create(s, "WORKS", "TITLE:PHRASE", "AUTHOR:PHRASE", "YEAR:INTEGER");
            // The arguments are the local field, the target database and field, then the update
            // and delete rules, as the rule read back below shows.
            works.AddForeignKey("AUTHOR", "AUTHORS", "NAME", TdbIntegrityType.Cascade, TdbIntegrityType.Restrict);
            // YEAR, an INTEGER field, cannot reference the PHRASE field NAME. The refusal comes at
            // once, so the key call reaches the server.
            Assert.Equal(Dispatcher.ErrBadDesign,
                StandIn.Code(() => works.AddForeignKey("YEAR", "AUTHORS", "NAME", TdbIntegrityType.Cascade, TdbIntegrityType.Restrict)));
            // Only the first key is recorded.
            Assert.Single(works.IntegrityRules);
            // A later Put of the design keeps the key.
            works.Description = "with a key";
            works.Put();

            TdbDatabaseDesign back = Get(s, "WORKS");
            TdbIntegrityRule rule = back.IntegrityRules.Single();
            Assert.True(rule.IsOutgoing);
            Assert.Equal(TdbIntegrityType.Cascade, rule.OnUpdate);
            Assert.Equal(TdbIntegrityType.Restrict, rule.OnDelete);
            TdbIntegrityRule incoming = Get(s, "AUTHORS").IntegrityRules.Single();
            Assert.False(incoming.IsOutgoing);
            // The same key shows as outgoing on WORKS and as incoming on AUTHORS, naming WORKS as
            // its linked database.
            Assert.Equal("WORKS", incoming.LinkDatabase);

            // A key read by Get goes from the design too, so a later Put does not bring it back.
            back.DeleteForeignKey("AUTHOR");
            Assert.Empty(back.IntegrityRules);
            back.Description = "no key";
            back.Put();
            Assert.Empty(Get(s, "WORKS").IntegrityRules);
            back.AddForeignKey("AUTHOR", "AUTHORS", "NAME", TdbIntegrityType.SetNull, TdbIntegrityType.NoAction);
            // DeleteForeignKeys removes all keys on the server at once, so AUTHORS loses its
            // incoming rule without a Put.
            back.DeleteForeignKeys();
            Assert.Empty(back.IntegrityRules);
            Assert.Empty(Get(s, "AUTHORS").IntegrityRules);
        }

        [Fact]
        public void LoadIndexReindexAndBatchJobs()
        {
            TdbSession s = Login();
            TdbDatabaseDesign d = Create(s, "LOADS", "TITLE:PHRASE", "YEAR:INTEGER");
            // The second record gives TITLE twice, as b and b2.
            string file = Records("TITLE=a\nYEAR=2001", "TITLE=b\nTITLE=b2");
            d.Load(file);
            // Status without a name reports on this design's own database.
            d.Status();
            Assert.Equal(2, d.RecordCount);
            Assert.Equal("", d.LastIndex);
            // Loaded records are searchable once indexed.
            TdbRecordSet found = new TdbRecordSet(s);
            found.Database = "LOADS";
            found.Query = "b2";
            found.Get();
            // Loaded records are not found until Index has run.
            Assert.Equal(0, found.QueryRecords);
            d.Index(false, false);
            found.Get();
            Assert.Equal(1, found.QueryRecords);
            d.LoadAndIndex(file);
            d.Status();
            // Loading the same two-record file again makes 4 records, and indexing on top of the
            // existing index flags the BIF.
            Assert.Equal(4, d.RecordCount);
            Assert.True(d.BifNeedsDefrag);
#pragma warning disable CS0618
            d.Reindex();
#pragma warning restore CS0618
            d.Status();
            // Reindex clears the BIF flag.
            Assert.False(d.BifNeedsDefrag);

            int first = d.SubmitBatchJob(TdbBatchJobType.INDEX, null);
            int second = d.SubmitBatchJob(TdbBatchJobType.LOAD_INDEX, file);
            Assert.True(first > 0);
            // Job numbers are positive and rise by one per submission, and INDEX takes no file.
            Assert.Equal(first + 1, second);
            d.Status();
            // The batch LOAD_INDEX of the two-record file has run by the time Status reports 6
            // records.
            Assert.Equal(6, d.RecordCount);
        }

        [Theory]
        [InlineData("BADVALUE", "TITLE=a\nYEAR=soon")]
        [InlineData("BADFIELD", "TITLE=a\n\nPRICE=3")]
        public void BadLoadFileLoadsNothing(string name, string content)
        {
            TdbSession s = Login();
            TdbDatabaseDesign d = Create(s, name, "TITLE:PHRASE", "YEAR:INTEGER");
            Assert.Equal(Dispatcher.ErrBadLoad, StandIn.Code(() => d.LoadAndIndex(Records(content))));
            d.Status();
            // Even the valid first record is absent, so a refused load stores nothing.
            Assert.Equal(0, d.RecordCount);
        }

        [Fact]
        public void DiagnoseReportsEachPhase()
        {
            TdbSession s = Login();
            TdbDatabaseDesign target = Create(s, "DIAGTARGET", "NAME:PHRASE");
            TdbDatabaseDesign d = Create(s, "DIAG", "REF:PHRASE", "YEAR:INTEGER");
            d.AddForeignKey("REF", "DIAGTARGET", "NAME", TdbIntegrityType.Restrict, TdbIntegrityType.Restrict);
            d.Load(Records("REF=x\nYEAR=1999", "REF=y"));
            TdbErrorCheckSink clean = new TdbErrorCheckSink();
            // Diagnosis with 1 as its second argument finds no problems before the changes below.
            d.Diagnose(clean, 1);
            Assert.Equal(0, clean.Summary);
            // The loaded 1999 is no date, and the key's database goes.
            TdbFieldDesign year = d["YEAR"];
            year.Type = "DATE";
            // Retyping YEAR to DATE leaves the loaded 1999 behind as an invalid value.
            d.PutField(year);
            target.Delete();

            TdbErrorCheckSink sink = new TdbErrorCheckSink();
            d.Diagnose(sink);
            // The sink yields one entry for each of phases 1 to 3, and Summary counts the three
            // problems.
            Assert.Equal(new[] { 1, 2, 3 }, sink.Select(p => p.Phase));
            Assert.Equal(3, sink.Summary);
            Assert.Contains("DIAGTARGET", sink[0].Single());
            Assert.Contains("YEAR", sink[1].Single());
            // Each phase holds a single message: phase 1 names the deleted DIAGTARGET, phase 2
            // YEAR, and phase 3 the two records.
            Assert.Contains("2 records", sink[2].Single());
        }

        [Fact]
        public void CompressStepwiseAndAllAtOnce()
        {
            TdbSession s = Login();
            TdbDatabaseDesign d = Create(s, "PACKED", "TITLE:PHRASE");
            d.LoadAndIndex(Records("TITLE=1", "TITLE=2", "TITLE=3"));
            // Two indexed loads give 5 records and leave an index built on top of another.
            d.LoadAndIndex(Records("TITLE=4", "TITLE=5"));
            TdbCompressionContext ctx = new TdbCompressionContext();
            ctx.NewName = "PACKED";
            // Stepwise compression with false moves two records per call: progress goes 2, 4, and
            // then the third call completes all 5.
            d.Compress(ctx, false);
            Assert.True(ctx.IsStarted && !ctx.IsComplete);
            Assert.Equal(5, ctx.MaxRecs);
            Assert.Equal(2, ctx.Progress);
            d.Compress(ctx, false);
            Assert.Equal(4, ctx.Progress);
            d.Compress(ctx, false);
            Assert.True(ctx.IsComplete);
            Assert.False(ctx.HasUnindexedRecords);
            d.Status();
            // Compressing under the same name clears the database's defragmentation flag.
            Assert.False(d.DatabaseNeedsDefrag);

            TdbCompressionContext all = new TdbCompressionContext();
            all.NewName = "PACKED2";
            all.KeepRecordIds = false;
            // Compression all at once writes a new database PACKED2 with fresh record ids.
            // Afterwards HasUnindexedRecords is true.
            d.Compress(all, true);
            Assert.True(all.IsComplete && all.HasUnindexedRecords);
            Assert.Equal(5, Get(s, "PACKED2").RecordCount);
            // The target name already exists, so a second compression into PACKED2 fails with
            // ErrExists.
            Assert.Equal(Dispatcher.ErrExists, StandIn.Code(() => d.Compress(new TdbCompressionContext { NewName = "PACKED2" }, true)));
        }

        [Fact]
        public void GraphAndConnectorFlagsExcludeEachOther()
        {
            TdbSession s = Login();
            Assert.True(s.SupportsFeature(TdbTripFeature.GraphDatabases) && s.SupportsFeature(TdbTripFeature.ConnectorDatabases));
            TdbDatabaseDesign d = new TdbDatabaseDesign(s);
            d.Name = "GRAPHS";
            d.AddField(Field("NODE", "PHRASE"));
            d.IsXmlEnabled = true;
            d.IsGraph = true;
            // Setting IsGraph clears IsXmlEnabled.
            Assert.False(d.IsXmlEnabled);
            d.Put();
            TdbDatabaseDesign back = Get(s, "GRAPHS");
            Assert.True(back.IsGraph);
            back.IsConnectorDatabase = true;
            // Setting IsConnectorDatabase clears IsGraph.
            Assert.False(back.IsGraph);
            back.PutProperties();
            back = Get(s, "GRAPHS");
            // After PutProperties the reread keeps only the connector flag set.
            Assert.True(back.IsConnectorDatabase && !back.IsGraph && !back.IsXmlEnabled);
        }

        [Fact]
        public void OnlyManagersChangeDesigns()
        {
            Create(Login(), "BOBS", "TITLE:PHRASE");
            TdbSession alice = Login(StandIn.User, StandIn.UserPassword);
            // ALICE can read BOB's design but does not own it.
            TdbDatabaseDesign theirs = Get(alice, "BOBS");
            Assert.False(theirs.IsOwner);
            theirs.Description = "mine now";
            // As a non-owner she cannot change properties, and she cannot create a database of her
            // own.
            Assert.Equal(Dispatcher.ErrNoRights, StandIn.Code(() => theirs.PutProperties()));
            TdbDatabaseDesign mine = new TdbDatabaseDesign(alice);
            mine.Name = "ALICES";
            mine.AddField(Field("TITLE", "PHRASE"));
            Assert.Equal(Dispatcher.ErrNoRights, StandIn.Code(() => mine.Put()));
        }

        [Fact]
        public void RefusedPutChangesNothing()
        {
            TdbSession s = Login();
            TdbDatabaseDesign d = Create(s, "WHOLE", "TITLE:PHRASE");
            d.AddField(Field("NOTE", "TEXT"));
            TdbFieldGroupDesign group = new TdbFieldGroupDesign();
            group.GroupName = "G";
            group.Fields = new[] { "MISSING" };
            d.FieldGroups = new[] { group };
            // A group naming a field the design lacks makes Put fail with ErrBadDesign.
            Assert.Equal(Dispatcher.ErrBadDesign, StandIn.Code(() => d.Put()));
            d.RecordNumberField = "TITLE";
            d.FieldGroups = new TdbFieldGroupDesign[0];
            // Setting RecordNumberField to TITLE and emptying the groups still leaves Put refused
            // with ErrBadDesign.
            Assert.Equal(Dispatcher.ErrBadDesign, StandIn.Code(() => d.Put()));
            TdbDatabaseDesign back = Get(s, "WHOLE");
            Assert.Equal(1, back.FieldCount);
            // Only the original TITLE field is on the server, so neither refused Put applied NOTE
            // or the group.
            Assert.Equal(0, back.FieldGroupCount);
        }
    }
}
