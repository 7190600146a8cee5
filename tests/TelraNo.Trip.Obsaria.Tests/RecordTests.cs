/*
 * Covers record reading and writing over TCP against the shared StandIn server. This includes
 * single records with fields, parts and tuple lists, and record sets fetched by database, name,
 * id, range, sort and query. It also covers bulk insert, update and delete, retrieval templates,
 * stale copies, and argument checks made before sending. Most tests use the seeded JOURNAL design
 * through Journal, Entry and Fetch. Entry commits a new record, and Fetch reads it back by id
 * through a new object, so every read-back compares against what the server stored. Book builds
 * uncommitted BOOKS records without a design, creating each field with its type. The constructor
 * fixes the invariant culture so that number values compare as written, such as 3.75.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

using TelraNo.Trip.Obsaria.Data;
using TelraNo.Trip.Obsaria.Database;
using TelraNo.Trip.Obsaria.Session;
using Xunit;

namespace TelraNo.Trip.Obsaria.Tests
{
    public class RecordTests : IClassFixture<StandIn>
    {
        private readonly StandIn m_server;

        public RecordTests(StandIn server)
        {
            m_server = server;
            // Number fields show values in the current culture.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        private TdbSession Login()
        {
            return m_server.Login(StandIn.Manager, StandIn.ManagerPassword);
        }

        // The seeded JOURNAL design: ID names a record, SECTION names a part.
        private static TdbDatabaseDesign Journal(TdbSession s)
        {
            TdbDatabaseDesign db = new TdbDatabaseDesign(s);
            db.Get("JOURNAL");
            return db;
        }

        private static TdbRecord Entry(TdbSession s, string name, string title)
        {
            // Commits a JOURNAL record with a name and a title; the returned object holds the
            // RecordId assigned by Commit.
            TdbRecord rec = new TdbRecord(s, Journal(s), true);
            rec.RecordName = name;
            rec.Head["TITLE"].AppendValue(title);
            rec.Commit();
            return rec;
        }

        private static TdbRecord Fetch(TdbSession s, int id)
        {
            TdbRecord rec = new TdbRecord(s, Journal(s), false);
            rec.RecordId = id;
            rec.Get();
            return rec;
        }

        private static TdbRecord Book(TdbSession s, string title, string author, string summary)
        {
            // Without a design, each field is created with its type; the record is left
            // uncommitted so a record set can insert it.
            TdbRecord rec = new TdbRecord(s);
            rec.Database = "BOOKS";
            rec.Head.CreateField("TITLE", TdbFieldType.PhraseField).AppendValue(title);
            rec.Head.CreateField("AUTHOR", TdbFieldType.PhraseField).AppendValue(author);
            rec.Head.CreateField("ABSTRACT", TdbFieldType.TextField).AppendValue(summary);
            return rec;
        }

        [Fact]
        public void CommittedRecordReadsBackById()
        {
            TdbSession s = Login();
            TdbRecord rec = new TdbRecord(s, Journal(s), true);
            rec.RecordName = "J-1";
            rec.Head["TITLE"].AppendValue("First entry");
            // Fields of the JOURNAL design already exist in Head without CreateField, and every
            // value is appended as a string whatever the field's type.
            rec.Head["BODY"].AppendValues(new[] { "Morning walk.", "Evening rain." });
            rec.Head["PAGES"].AppendValue("12");
            rec.Head["PRICE"].AppendValue("3.75");
            rec.Head["DAY"].AppendValue("2024-03-01");
            rec.Head["HOUR"].AppendValue("07:30:00");
            rec.Commit();
            // A positive RecordId shows that the commit assigned an id.
            Assert.True(rec.RecordId > 0);

            TdbRecord back = Fetch(s, rec.RecordId);
            Assert.Equal("J-1", back.RecordName);
            Assert.Equal(new[] { "Morning walk.", "Evening rain." }, back.Head["BODY"].Values);
            foreach (string f in new[] { "TITLE", "PAGES", "PRICE", "DAY", "HOUR" })
            {
                // Type and values of each remaining field must match after the round trip.
                Assert.Equal(rec.Head[f].Type, back.Head[f].Type);
                Assert.Equal(rec.Head[f].Values, back.Head[f].Values);
            }
            s.Logout();
        }

        [Fact]
        public void ChangedValuesAreCommittedAndSynched()
        {
            TdbSession s = Login();
            TdbRecord rec = Entry(s, "J-2", "Draft");
            rec.Head["BODY"].AppendValues(new[] { "One.", "Two." });
            rec.Commit();
            // After the second commit, TITLE becomes Final, Subtitle. BODY goes from One., Two. to
            // Zero., One., Two., then loses index 2, leaving Zero., One.
            rec.Head["TITLE"].SetValue(0, "Final");
            rec.Head["TITLE"].AppendValue("Subtitle");
            rec.Head["BODY"].InsertValue(0, "Zero.");
            rec.Head["BODY"].RemoveValue(2);
            rec.Commit();
            // What was committed is the field's original value now.
            Assert.Equal(new[] { "Zero.", "One." }, rec.Head["BODY"].OriginalValues);
            Assert.Equal(new[] { "Final", "Subtitle" }, rec.Head["TITLE"].OriginalValues);

            TdbRecord back = Fetch(s, rec.RecordId);
            Assert.Equal(new[] { "Final", "Subtitle" }, back.Head["TITLE"].Values);
            Assert.Equal(new[] { "Zero.", "One." }, back.Head["BODY"].Values);
            back.Head["TITLE"].RemoveValue(1);
            // Synch on a fetched record stores the removal of Subtitle, checked through a fresh
            // Fetch.
            back.Synch();
            Assert.Equal(new[] { "Final" }, Fetch(s, rec.RecordId).Head["TITLE"].Values);
            s.Logout();
        }

        [Fact]
        public void DeletedRecordIsReportedDeleted()
        {
            TdbSession s = Login();
            TdbRecord rec = Entry(s, "J-3", "Gone soon");
            // Delete marks the local object deleted, and a later Fetch finds the record deleted
            // with no fields in its head.
            rec.Delete();
            Assert.True(rec.IsDeleted);
            TdbRecord back = Fetch(s, rec.RecordId);
            Assert.True(back.IsDeleted);
            Assert.Empty(back.Head.Fields);
            s.Logout();
        }

        [Fact]
        public void PartsAreCreatedRenamedAndDeleted()
        {
            TdbSession s = Login();
            TdbRecord rec = new TdbRecord(s, Journal(s), true);
            rec.Head["TITLE"].AppendValue("Sections");
            // CreatePart needs the design, since a record without one is refused further down;
            // each part gets its own NOTE field.
            TdbComponent intro = rec.CreatePart("Intro");
            intro.CreateField("NOTE", TdbFieldType.TextField).AppendValue("Hello.");
            rec.CreatePart("End").CreateField("NOTE", TdbFieldType.TextField).AppendValue("Bye.");
            rec.Commit();
            Assert.Equal(new[] { "Intro", "End" }, Fetch(s, rec.RecordId).Parts.Select(p => p.Name));

            // The second commit renames Intro to Preface, clears End and adds Appendix, so the
            // read-back shows End gone.
            intro.Name = "Preface";
            rec.Parts[1].ClearOnCommit = true;
            rec.CreatePart("Appendix");
            rec.Commit();
            // A part numbered by the first commit is renamed again, not added.
            intro.Name = "Opening";
            rec.Commit();

            TdbRecord back = Fetch(s, rec.RecordId);
            Assert.Equal(new[] { "Opening", "Appendix" }, back.Parts.Select(p => p.Name));
            // A part's values are read by field name, then by value index.
            Assert.Equal("Hello.", back.Parts[0]["NOTE"][0]);
            s.Logout();
        }

        [Fact]
        public void RecordSetFetchesByDatabaseNameIdAndRange()
        {
            TdbSession s = Login();
            int[] ids = { Entry(s, "RS-1", "Beta zulu").RecordId, Entry(s, "RS-2", "Beta alpha").RecordId, Entry(s, "RS-3", "Alpha one").RecordId };
            TdbRecordSet rs = new TdbRecordSet(s);
            rs.Database = "JOURNAL";
            // Keeps only the three ids made here, in fetch order, so other JOURNAL records from
            // other tests do not affect the checks.
            Func<IEnumerable<int>> mine = () => rs.Records.Select(r => r.RecordId).Where(id => Array.IndexOf(ids, id) >= 0);

            rs.Get();
            // With no query or range, every JOURNAL record is fetched, so the count matches
            // QueryRecords.
            Assert.Equal(rs.QueryRecords, rs.Records.Count);
            Assert.Equal(ids, mine());
            rs.RetrieveReversed = true;
            rs.Get();
            Assert.Equal(Enumerable.Reverse(ids), mine());
            rs.RetrieveReversed = false;
            rs.SortKeys = "TITLE";
            rs.Get();
            // Sorting on TITLE gives Alpha one, Beta alpha, Beta zulu, which is ids 2, 1, 0.
            Assert.Equal(new[] { ids[2], ids[1], ids[0] }, mine());
            // With one word of the title as key, the two "Beta" titles tie and keep their order.
            rs.SortMax = 1;
            rs.Get();
            Assert.Equal(new[] { ids[2], ids[0], ids[1] }, mine());

            // SetRange(2, 3) fetches the second and third records of the sorted set, whose Ordinal
            // values are 2 and 3.
            rs.SetRange(2, 3);
            rs.Get();
            Assert.Equal(new[] { 2, 3 }, rs.Records.Select(r => r.Ordinal));
            // Setting Name narrows the fetch to the single record named RS-2.
            rs.Name = "RS-2";
            rs.Get();
            Assert.Equal(ids[1], Assert.Single(rs.Records).RecordId);
            rs.Id = ids[2];
            // Id then selects the third record; asking for TFORM returns an XmlDocument whose
            // TFORM text holds that record's title line.
            XmlDocument tform = rs.Get(TdbDataFormat.TFORM);
            Assert.Contains("*TITLE Alpha one", tform.DocumentElement["TFORM"].InnerText);
            s.Logout();
        }

        [Fact]
        public void QueryGivesCountsAndMatchingRecords()
        {
            TdbSession s = Login();
            TdbRecordSet rs = new TdbRecordSet(s);
            rs.Database = "BOOKS";
            // Insert commits the three books and leaves them in Records with their new ids, in the
            // order given.
            rs.Insert(new List<TdbRecord>
            {
                Book(s, "Quokka tales", "Ann Lee", "An island story."),
                Book(s, "Island life", "Bo Kim", "Quokkas, quokkas and more quokkas."),
                Book(s, "Desert", "Ann Lee", "Sand."),
            });
            int[] ids = rs.Records.Select(r => r.RecordId).ToArray();
            Func<string, int[]> query = q =>
            {
                rs.Query = q;
                rs.Get();
                return rs.Records.Select(r => r.RecordId).ToArray();
            };

            // quokka matches only the first title, for 1 hit. quokka* also matches the three
            // quokkas in the second abstract, so 3 plus 1 gives 4 hits, and ranking puts the
            // second book first.
            Assert.Equal(new[] { ids[0] }, query("quokka"));
            Assert.Equal(1, rs.QueryHits);
            rs.SortRanked = true;
            Assert.Equal(new[] { ids[1], ids[0] }, query("quokka*"));
            Assert.Equal(2, rs.QueryRecords);
            Assert.Equal(4, rs.QueryHits);
            rs.SortRanked = false;
            // ann lee matches Ann Lee, and NOT sand drops the third book. Island or sand by Ann
            // Lee matches the first and third books, in id order.
            Assert.Equal(new[] { ids[0] }, query("AUTHOR=ann lee NOT sand"));
            Assert.Equal(new[] { ids[0], ids[2] }, query("(island OR sand) AND AUTHOR=Ann Lee"));
            s.Logout();
        }

        [Fact]
        public void RecordSetInsertsUpdatesAndDeletesSeveral()
        {
            TdbSession s = Login();
            TdbRecordSet rs = new TdbRecordSet(s);
            rs.Database = "BOOKS";
            rs.Insert(new List<TdbRecord> { Book(s, "Wombat one", "A", "x"), Book(s, "Wombat two", "B", "y"), Book(s, "Wombat three", "C", "z") });
            Assert.Equal(3, rs.AffectedRecords);
            Assert.All(rs.Records, r => Assert.True(r.RecordId > 0));

            // A record holding only PAGES supplies the values set on every record the query
            // matches; it needs no database.
            TdbRecord values = new TdbRecord(s);
            values.Head.CreateField("PAGES", TdbFieldType.IntegerField).AppendValue("99");
            // The query is expected to match exactly the three wombat titles inserted above.
            rs.Query = "TITLE=wombat*";
            rs.Update(values);
            Assert.Equal(3, rs.AffectedRecords);
            rs.Get();
            Assert.All(rs.Records, r => Assert.Equal("99", r.Head["PAGES"][0]));

            // Delete removes every record the current query matches, so the next Get finds none.
            rs.Delete();
            Assert.Equal(3, rs.AffectedRecords);
            rs.Get();
            Assert.Equal(0, rs.QueryRecords);
            s.Logout();
        }

        [Fact]
        public void TupleListOverParallelFieldsIsCommitted()
        {
            TdbSession s = Login();
            TdbRecord rec = new TdbRecord(s, Journal(s), true);
            // The tuple list pairs the two fields by row: tuple n reads and writes value n of
            // PROP_NAME and PROP_VALUE, by field name or by column index.
            TdbTupleList props = new TdbTupleList(s, rec.Head, "PROP_NAME;PROP_VALUE");
            TdbTuple t = props.Append();
            t["PROP_NAME"] = "colour";
            t["PROP_VALUE"] = "red";
            t = props.Append();
            t[0] = "size";
            t[1] = "large";
            rec.Commit();

            TdbRecord back = Fetch(s, rec.RecordId);
            props = new TdbTupleList(s, back.Head, "PROP_NAME;PROP_VALUE");
            Assert.Equal(new[] { "colour:red", "size:large" }, Rows(props));
            // Insert(0) shifts the rows down to weight, colour, size, then Append adds smell, and
            // Remove(1) drops colour.
            t = props.Insert(0);
            t[0] = "weight";
            t[1] = "light";
            t = props.Append();
            t[0] = "smell";
            t[1] = "sweet";
            props.Remove(1);
            // The tuples read before the insert and removal follow their rows.
            Assert.Equal(new[] { "weight:light", "size:large", "smell:sweet" }, Rows(props));
            back.Commit();

            props = new TdbTupleList(s, Fetch(s, rec.RecordId).Head, "PROP_NAME;PROP_VALUE");
            Assert.Equal(new[] { "weight:light", "size:large", "smell:sweet" }, Rows(props));
            t = props[0];
            t.Remove();
            // A tuple already removed cannot be removed again, and the second call is expected to
            // give -1.
            Assert.Equal(-1, StandIn.Code(t.Remove));
            Assert.Equal(new[] { "size:large", "smell:sweet" }, Rows(props));

            // Fields of one-letter names.
            TdbComponent c = new TdbRecord(s).Head;
            c.CreateField("K", TdbFieldType.PhraseField).AppendValue("k");
            c.CreateField("V", TdbFieldType.PhraseField).AppendValue("v");
            Assert.Equal(new[] { "k:v" }, Rows(new TdbTupleList(s, c, "K;V")));
            // A list over one field works too; [0][0] is the first row's only value.
            Assert.Equal("k", new TdbTupleList(s, c, "K")[0][0]);
            s.Logout();
        }

        private static IEnumerable<string> Rows(TdbTupleList list)
        {
            // Joins the first two columns of each row as name:value, so it fits only lists of at
            // least two fields.
            return Enumerable.Range(0, list.RowCount).Select(i => list[i][0] + ":" + list[i][1]).ToList();
        }

        [Fact]
        public void RetrievalTemplateLimitsTheFetch()
        {
            TdbSession s = Login();
            TdbRecord rec = new TdbRecord(s, Journal(s), true);
            rec.Head["TITLE"].AppendValue("Limited");
            rec.Head["BODY"].AppendValues(new[] { "0123456789ABCDEF", "Never sent." });
            rec.Head["PAGES"].AppendValue("5");
            rec.Head["PRICE"].AppendValue("1.5");
            rec.Commit();

            TdbRecord template = new TdbRecord(s);
            // The template asks for title in lower case, BODY cut to a size hint of 10, and PAGES
            // without values.
            template.AddToTemplate("title");
            TdbFieldTemplate body = new TdbFieldTemplate("BODY");
            body.SizeHint = 10;
            template.AddToTemplate(body);
            TdbFieldTemplate pages = new TdbFieldTemplate("PAGES");
            pages.FetchType = TdbFieldFetchType.NoValue;
            template.AddToTemplate(pages);
            TdbRecordSet rs = new TdbRecordSet(s);
            rs.Database = "JOURNAL";
            rs.Id = rec.RecordId;
            rs.RetrievalTemplate = template;
            rs.Get();

            TdbComponent head = rs[0].Head;
            // Only the fields in the template come back, under their upper-case names; PRICE is
            // absent.
            Assert.Equal(new[] { "BODY", "PAGES", "TITLE" }, head.FieldNames.OrderBy(n => n));
            // BODY keeps only the first 10 characters of its first value and is marked Partial.
            Assert.Equal(new[] { "0123456789" }, head["BODY"].Values);
            Assert.True(head["BODY"].Partial);
            Assert.Equal(0, head["PAGES"].ValueCount);
            // PAGES carries no values but still reports a FieldSize of 1 for the one value stored.
            Assert.Equal(1, head["PAGES"].FieldSize);
            s.Logout();
        }

        [Fact]
        public void StaleCopyCannotBeCommittedOrDeleted()
        {
            TdbSession s = Login();
            // rec and other are separate copies of the same stored record, fetched at the same
            // time.
            TdbRecord rec = Fetch(s, Entry(s, "J-9", "Shared").RecordId);
            TdbRecord other = Fetch(s, rec.RecordId);
            // Each commit refreshes the time stamp, so the writer may commit again.
            rec.Head["TITLE"].SetValue(0, "Mine");
            rec.Commit();
            rec.Head["TITLE"].SetValue(0, "Mine again");
            rec.Commit();
            other.Head["TITLE"].SetValue(0, "Theirs");
            // other still holds the state from before rec's commits, so its commit and delete both
            // fail with the stale-record code and Mine again stays stored.
            Assert.Equal(XpiServer.Dispatcher.ErrStaleRecord, StandIn.Code(() => other.Commit()));
            Assert.Equal(XpiServer.Dispatcher.ErrStaleRecord, StandIn.Code(() => other.Delete()));
            Assert.Equal("Mine again", Fetch(s, rec.RecordId).Head["TITLE"][0]);
            s.Logout();
        }

        [Fact]
        public void RecordRulesAreCheckedBeforeSending()
        {
            TdbSession s = Login();
            TdbRecord rec = new TdbRecord(s, Journal(s), true);
            rec.CreatePart("Intro");
            // Part names clash regardless of case, so intro is refused next to Intro.
            Assert.Equal(TdbError.INVALID_ARGUMENT, StandIn.Code(() => rec.CreatePart("intro")));
            // Without a design there is no part name field, and no database to commit to.
            Assert.Equal(TdbError.INVALID_ARGUMENT, StandIn.Code(() => new TdbRecord(s).CreatePart("Intro")));
            Assert.Equal(TdbError.INVALID_ARGUMENT, StandIn.Code(() => new TdbRecord(s).Commit()));
            TdbRecord missing = new TdbRecord(s, Journal(s), false);
            missing.RecordId = 999999;
            // Fetching an id with no record is expected to give INVALID_ARGUMENT.
            Assert.Equal(TdbError.INVALID_ARGUMENT, StandIn.Code(() => missing.Get()));
            s.Logout();
        }
    }
}
