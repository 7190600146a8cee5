/*
 * Exercises searching against a shared in-process server. Each test logs in, selects BOOKS and
 * runs commands through TdbSearch or TdbCclCommand, then checks the sets, windows, term lists,
 * trees and errors that come back. The fixture is shared by the whole class, so the three books
 * committed once stay in place, and every count below rests on them. A test that adds a record
 * deletes it again. BASE BOOKS itself yields a set of the whole base, so a fresh search already
 * holds one set and its first FIND lands at index 1.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

using TelraNo.Trip.Obsaria.Ccl;
using TelraNo.Trip.Obsaria.Data;
using TelraNo.Trip.Obsaria.Session;
using Xunit;

namespace TelraNo.Trip.Obsaria.Tests
{
    /// <summary>
    /// The class fixture gives every test here one server and one BOOKS base.
    /// </summary>
    public class SearchTests : IClassFixture<StandIn>
    {
        private readonly StandIn m_server;

        public SearchTests(StandIn server)
        {
            m_server = server;
        }

        // A new session; BOOKS holds three books from the first call on.
        private TdbSession Books()
        {
            TdbSession s = m_server.Login(StandIn.Manager, StandIn.ManagerPassword);
            TdbCclCommand cmd = new TdbCclCommand(s);
            cmd.ExecDirect("BASE BOOKS");
            // The BASE set counts the records already in BOOKS. Any count above zero means an
            // earlier call added the books, so they are not added twice.
            if (cmd.HistoryUpdates[0].RecordCount > 0) return s;
            Book(s, "Learning to search", "Ada Lovelace", "How to search text databases quickly.");
            Book(s, "Gardening for beginners", "Tom Green", "Plants and soil, with search tips.");
            Book(s, "Search engines", "Ada Lovelace", "Indexes and ranking.");
            return s;
        }

        private TdbSearch Search()
        {
            // Each call logs in anew, so a test starts with its own session and history; BASE
            // BOOKS puts the whole-base set at index 0.
            TdbSearch search = new TdbSearch(Books());
            search.Execute("BASE BOOKS");
            return search;
        }

        /// <summary>
        /// Commits one record with two phrase fields and one text field; these values are what the
        /// searches, term lists and displays below match.
        /// </summary>
        private static void Book(TdbSession s, string title, string author, string summary)
        {
            TdbRecord rec = new TdbRecord(s);
            rec.Database = "BOOKS";
            rec.Head.CreateField("TITLE", TdbFieldType.PhraseField).AppendValue(title);
            rec.Head.CreateField("AUTHOR", TdbFieldType.PhraseField).AppendValue(author);
            rec.Head.CreateField("ABSTRACT", TdbFieldType.TextField).AppendValue(summary);
            rec.Commit();
        }

        [Fact]
        public void FindMakesASearchSet()
        {
            TdbSearch search = Search();
            // The braced token form is parsed to FIND, as ParsedCommand shows.
            search.Execute("{_FIN} search");
            TdbSearchSet set = search.LastSearchSet;
            Assert.Equal(1, search.LastSearchSetCount);
            // The term search matches three records with four hits. Learning to search has two
            // (title and abstract), Gardening for beginners one in its abstract, and Search
            // engines one in its title.
            Assert.Equal(new[] { 3L, 4L }, new[] { set.LongRecordCount, set.LongHitCount });
            Assert.Equal("BOOKS", search.CurrentBase);
            Assert.Equal("BOOKS", set.Database);
            Assert.Equal("FIND search", set.ParsedCommand);
            // The set is reached both by its id and at index 1, after the BASE set at index 0.
            Assert.Same(set, search.GetSearchSetById(set.SearchId));
            Assert.Same(set, search.SearchSets[1]);

            // A misspelling finds nothing but brings back a corrected command as a suggestion.
            search.Execute("FIND serch");
            Assert.Equal(0, search.LastSearchSet.RecordCount);
            Assert.Equal("FIND SEARCH", search.LastSearchSet.DidYouMean);
        }

        private static string Title(TdbRecord r)
        {
            return r.Head["TITLE"].Values[0];
        }

        [Fact]
        public void SetsCombineAndAreDeleted()
        {
            TdbSearch search = Search();
            search.Execute("FIND gardening");
            int garden = search.LastSearchSet.SearchId;
            search.Execute("FIND ranking");
            search.HistoryDelta = true;
            // Combines the gardening and ranking sets by their ids into one set that holds both
            // books, 2 records.
            search.Execute("FIND {_SXX}=" + garden + " {_ORX} {_SXX}=" + search.LastSearchSet.SearchId);
            Assert.Null(search.AffectedWindow);
            Assert.Equal(2, search.LastSearchSet.RecordCount);
            // Four sets: the BASE set, two FIND sets and the combination.
            Assert.Equal(4, search.SearchSetCount);

            // Deleting a set through its own object replaces the history, drops the set from id
            // lookup and leaves three.
            search.GetSearchSetById(garden).Delete();
            Assert.True(search.HistoryReplaced);
            Assert.Null(search.GetSearchSetById(garden));
            Assert.Equal(3, search.SearchSetCount);
            // Deleting all sets is reported as a history replacement and empties the history.
            search.Execute("{_DEL} ALL");
            Assert.Equal(TdbCclCommandType.HistoryReplace, search.CommandType);
            Assert.Equal(0, search.SearchSetCount);

            search.Execute("FIND ada");
            // Clear empties the history too; after Close the search can run no commands and fails
            // with not found.
            search.Clear();
            Assert.Equal(0, search.SearchSetCount);
            search.Execute("FIND ada");
            search.Close();
            Assert.Equal(XpiServer.Dispatcher.ErrNotFound, StandIn.Code(() => search.Execute("DISPLAY 1")));
        }

        [Fact]
        public void RollbackUndoesSearchesSinceTheCheckpoint()
        {
            TdbSession s = Books();
            TdbCclCommand cmd = new TdbCclCommand(s);
            cmd.ExecDirect("BASE BOOKS");
            // The checkpoint is taken after BASE, so the rollback undoes only the FIND.
            cmd.CheckPoint();
            cmd.ExecDirect("FIND search");
            int number = cmd.HistoryUpdates[0].SearchId;
            cmd.RollbackToCheckPoint();
            cmd.ExecDirect("FIND ada");
            // The id of the rolled-back FIND is handed out again, now to FIND ada, which matches
            // the two Ada Lovelace books.
            Assert.Equal(number, cmd.HistoryUpdates[0].SearchId);
            Assert.Equal(2, cmd.HistoryUpdates[0].RecordCount);
        }

        [Fact]
        public void DisplayFillsAMappedWindow()
        {
            TdbSession s = Books();
            TdbCclCommand cmd = new TdbCclCommand(s);
            // The window is mapped before the commands run, and DISPLAY output then lands in it,
            // as AffectedWindow shows; its first screen holds three lines.
            TdbKernelWindow w = new TdbKernelWindow(s, TdbKernelWindowType.Display, 3, 80);
            cmd.MapKernelWindow(w);
            cmd.ExecDirect("BASE BOOKS");
            cmd.ExecDirect("FIND ada");
            cmd.ExecDirect("DISPLAY");
            Assert.Same(w, cmd.AffectedWindow);
            Assert.True(w.IsAtTop && w.IsScrolling);
            // ToFormattedString wraps each hit in the given marks and joins lines with the
            // separator, so Ada in the author line appears as [Ada].
            Assert.Equal("Record 1 of 2 in BOOKS|TITLE: Learning to search|AUTHOR: [Ada] Lovelace", w.ToFormattedString("[", "]", "|"));
            Assert.Equal(new[] { 2, 8, 3 }, new[] { w.Hits[0].Line, w.Hits[0].Start, w.Hits[0].Length });
            string rtf = w.ToRtfString(new TdbKernelWindowFont(), new TdbKernelWindowFont());
            Assert.StartsWith("{\\rtf1\\ansi\\ansicpg", rtf);
            Assert.Contains("{\\f1\\fs20\\cf1 Ada}", rtf);
            // ScrollDown moves on to the abstract and ScrollNext to the second record; ScrollUp
            // then ScrollPrevious bring the window back to the top of the first.
            w.ScrollDown();
            Assert.StartsWith("ABSTRACT:", w.Lines[0]);
            w.ScrollNext();
            Assert.Equal("Record 2 of 2 in BOOKS", w.Lines[0]);
            w.ScrollUp();
            w.ScrollPrevious();
            Assert.True(w.IsAtTop);
            // A closed window can no longer scroll.
            w.Close();
            Assert.Equal(XpiServer.Dispatcher.ErrNotFound, StandIn.Code(() => w.ScrollDown()));
        }

        [Fact]
        public void RtfReadsBackAsTheLine()
        {
            TdbSearch search = Search();
            TdbRecord rec = new TdbRecord(search.Session);
            rec.Database = "BOOKS";
            // The title mixes accented, Cyrillic and Hangul text, so the RTF holds characters
            // beyond plain ASCII.
            rec.Head.CreateField("TITLE", TdbFieldType.PhraseField).AppendValue("Rhône, Київ to 한강");
            rec.Head.CreateField("AUTHOR", TdbFieldType.PhraseField).AppendValue("Rtf");
            rec.Commit();
            search.Execute("FIND rtf");
            search.Execute("DISPLAY");
            string rtf = search.AffectedWindow.ToRtfString(new TdbKernelWindowFont(), new TdbKernelWindowFont());
            // Deleting the record before the asserts keeps BOOKS at three books even when an
            // assert fails.
            rec.Delete(); // BOOKS keeps the three books the other tests count
            // The RTF header must name the ANSI code page of the current culture, which is also
            // used below to decode byte escapes.
            int cp = CultureInfo.CurrentCulture.TextInfo.ANSICodePage;
            Assert.Contains("\\ansicpg" + cp + "\\", rtf);
            // Code pages beyond the built-in encodings are only returned by GetEncoding once this
            // provider is registered.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            string line = Regex.Replace(Regex.Match(rtf, @"TITLE: (.*?)\\par").Groups[1].Value, @"\\u(-?\d+) ?|\\'(..)", m => m.Groups[1].Success
                ? ((char)short.Parse(m.Groups[1].Value)).ToString() : Encoding.GetEncoding(cp).GetString(new[] { Convert.ToByte(m.Groups[2].Value, 16) }));
            Assert.Equal("Rhône, Київ to 한강", line);
        }

        [Fact]
        public void SearchObjectsShareASession()
        {
            // The second search never runs BASE, yet it finds in BOOKS through the shared session;
            // each search keeps its own last set, 1 and 2 records.
            TdbSearch first = Search(), second = new TdbSearch(first.Session);
            second.Execute("FIND ranking");
            first.Execute("FIND ada");
            Assert.Equal(new[] { 1, 2 }, new[] { second.LastSearchSet.RecordCount, first.LastSearchSet.RecordCount });
        }

        [Fact]
        public void ExpandListsTheTermsOfAField()
        {
            TdbSearch search = Search();
            search.Execute("EXPAND AUTHOR");
            Assert.Equal(TdbCclCommandType.TermList, search.CommandType);
            // Author terms come with the number of records holding each one: two for Ada Lovelace
            // and one for Tom Green.
            Assert.Equal(new[] { "ADA LOVELACE:2", "TOM GREEN:1" }, search.TermList.ToArray().Select(t => t.Term + ":" + t.RecordCount));

            // With on-demand lists, the term list also records the command it came from.
            search.UseOnDemandTermLists = true;
            search.Execute("EXPAND ABSTRACT=S*");
            TdbTermList terms = search.TermList;
            Assert.True(terms.IsOnDemand);
            Assert.Equal("EXPAND ABSTRACT=S*", terms.Command);
            // Words starting with S in the abstracts: search occurs in two and soil in one.
            Assert.Equal(new[] { "SEARCH:2", "SOIL:1" }, terms.ToArray().Select(t => t.Term + ":" + t.RecordCount));
        }

        [Fact]
        public void RelateFillsTheTermTree()
        {
            TdbSearch search = Search();
            // Selects the thesaurus that RELATE reads from.
            search.Execute("USE THESAURUS SUBJECTS");
            Assert.Equal("SUBJECTS", search.CurrentThesaurusName);
            search.Execute("RELATE databases");
            Assert.Equal(TdbCclCommandType.TermTree, search.CommandType);
            TdbTermTree tree = search.TermTree;
            // The tree lists the parent, the term itself, its child and then the related term.
            Assert.Equal(new[] { "Computing", "Databases", "Text databases", "Information retrieval" }, tree.Select(e => e.Term));
            TdbTreeEntry db = tree[1];
            // Levels go from 0 at the parent to 2 at the child; the entries point to one another
            // by reference, which the Same checks prove.
            Assert.Equal(new[] { 0, 1, 2 }, tree.Take(3).Select(e => e.Level));
            Assert.Same(tree[0], db.Parents.Single());
            Assert.Same(tree[2], db.Children.Single());
            Assert.Same(tree[3], db.Relations.Single());
            Assert.Equal(new[] { "Data banks", "Databanks" }, db.Synonyms);
            Assert.Equal("Organised collections of data.", db.Comment);
        }

        [Fact]
        public void FragmentsOfASearchSetMarkHits()
        {
            TdbSearch search = Search();
            search.Execute("FIND search");
            // The arguments choose the TITLE field and the first two records of the set, as the
            // two titles show; the last flag asks for hits to be marked as HIT elements.
            XmlDocument doc = search.LastSearchSet.AsFragmentSet("TITLE", 1, 2, true);
            Assert.Equal("FRAGMENTSET", doc.DocumentElement.Name);
            Assert.Equal(new[] { "Learning to search", "Gardening for beginners" }, doc.SelectNodes("//TITLE").Cast<XmlNode>().Select(n => n.InnerText));
            Assert.Equal("search", doc.SelectSingleNode("//HIT").InnerText);
            // With the flag off, no HIT element appears.
            Assert.Null(search.LastSearchSet.AsFragmentSet("TITLE", 1, 2, false).SelectSingleNode("//HIT"));
        }

        private class Comforters : TdbNotificationSink
        {
            /// <summary>
            /// Each comforter message, in the order the session reports them.
            /// </summary>
            public readonly List<string> Seen = new List<string>();
            public bool GoOn = true;

            public Comforters(TdbSession s) : base(s) { }

            /// <summary>
            /// Returning false breaks off the running search, as the abort in the test below shows.
            /// </summary>
            public override bool OnSearchComforter(string msg)
            {
                Seen.Add(msg);
                return GoOn;
            }
        }

        [Fact]
        public void ASinkSeesSearchComfortersAndBreaksOff()
        {
            TdbSearch search = Search();
            Comforters sink = new Comforters(search.Session);
            // Installing the sink on the session sends the session's comforter messages here.
            search.Session.NotificationSink = sink;
            search.Execute("FIND ada");
            Assert.Equal(new[] { "Searching BOOKS: FIND ada", "2 records found in BOOKS" }, sink.Seen);
            sink.GoOn = false;
            search.Execute("FIND ada");
            Assert.Equal(TdbCclCommandType.Abort, search.CommandType);
            // The broken-off search adds no set, so the BASE set and the first FIND make two.
            Assert.Equal(2, search.SearchSetCount);
        }

        [Fact]
        public void CancelBreaksOffASearch()
        {
            TdbSearch search = Search();
            search.Cancelable = true;
            Task run;
            // The stand-in answers nothing while its store is held, so the cancel comes first.
            lock (m_server.Server.Store)
            {
                // The search runs on another thread while this one holds the store. The loop waits
                // until the session reports a cancelable transaction, so the cancel reaches a
                // search that is running.
                run = Task.Run(() => search.Execute("FIND ada"));
                while (!search.Session.CancelableTransactionIsRunning) Thread.Sleep(1);
                search.Cancel();
            }
            run.Wait();
            Assert.Equal(TdbCclCommandType.Abort, search.CommandType);
            // The aborted search adds no set, leaving only the BASE set.
            Assert.Equal(1, search.SearchSetCount);

            // A cancel made with no search running makes the next Execute fail; the Execute after
            // it runs normally and adds the second set.
            search.Cancel();
            Assert.Equal(-13, StandIn.Code(() => search.Execute("FIND ada")));
            search.Execute("FIND ada");
            Assert.Equal(2, search.SearchSetCount);
        }

        [Fact]
        public void ARestartingLoginKeepsTheSavedHistory()
        {
            TdbSearch search = Search();
            search.Execute("FIND ada");
            TdbSearchSet kept = search.LastSearchSet;
            TdbSession s = search.Session;
            // Logout(true) keeps the history, so after the restarting login the kept set still
            // fetches its second record, Search engines.
            s.Logout(true);
            s.Login(StandIn.Manager, StandIn.ManagerPassword, TdbLanguage.DefaultLanguage, true);
            Assert.Equal("Search engines", Title(kept[1]));

            search = new TdbSearch(s);
            search.Execute("FIND gardening");
            TdbSearchSet lost = search.LastSearchSet;
            // Logout(false) drops the history, so a set made before it can no longer fetch
            // records.
            s.Logout(false);
            s.Login(StandIn.Manager, StandIn.ManagerPassword, TdbLanguage.DefaultLanguage, true);
            Assert.Equal(XpiServer.Dispatcher.ErrNotFound, StandIn.Code(() => Title(lost[0])));
        }

        [Fact]
        public void MistakesAreReported()
        {
            TdbSearch search = Search();
            // An unbalanced parenthesis and an unknown command are both bad queries.
            Assert.Equal(XpiServer.Dispatcher.ErrBadQuery, StandIn.Code(() => search.Execute("FIND (ada")));
            Assert.Equal(XpiServer.Dispatcher.ErrBadQuery, StandIn.Code(() => search.Execute("FROB ada")));
            // FIND in a new user session that has run no BASE is a bad query as well.
            Assert.Equal(XpiServer.Dispatcher.ErrBadQuery, StandIn.Code(() => new TdbCclCommand(m_server.Login(StandIn.User, StandIn.UserPassword)).ExecDirect("FIND ada")));
            // No set has id 99.
            Assert.Equal(XpiServer.Dispatcher.ErrNotFound, StandIn.Code(() => search.Execute("{_DEL} {_SXX}=99")));
            // Rolling back with no checkpoint taken is a bad operation.
            Assert.Equal(XpiServer.Dispatcher.ErrBadOperation, StandIn.Code(() => new TdbCclCommand(search.Session).RollbackToCheckPoint()));
            // None of the failed commands added a set.
            Assert.Equal(1, search.SearchSetCount);
        }

        [Fact]
        public void XPathSearchesAField()
        {
            TdbSearch search = Search();
            // The path names the base and matches AUTHOR fields below it by exact value, which
            // selects the two Ada Lovelace books.
            search.ExecuteXPath("/BOOKS//AUTHOR[.='Ada Lovelace']");
            Assert.Equal(2, search.LastSearchSet.RecordCount);
        }

        [Fact]
        public void SearchSetRecordsAreFetchedInOrder()
        {
            TdbSearch search = Search();
            search.Execute("FIND search");
            TdbSearchSet set = search.LastSearchSet;
            // Unsorted, the records come back in the order Books committed them.
            Assert.Equal(new[] { "Learning to search", "Gardening for beginners", "Search engines" }, set.Cast<TdbRecord>().Select(Title));

            // A template naming only TITLE limits what each fetched record carries, so AUTHOR is
            // absent.
            TdbRecord template = new TdbRecord(search.Session);
            template.AddToTemplate("TITLE");
            set.RetrievalTemplate = template;
            set.SortKeys = "TITLE";
            // ClearCache follows each change, so set[0] is fetched again under the new settings.
            set.ClearCache();
            Assert.Equal("Gardening for beginners", Title(set[0]));
            Assert.Null(set[0].Head["AUTHOR"]);
            // Reversed retrieval with the TITLE sort puts Search engines first.
            set.RetrieveReversed = true;
            set.ClearCache();
            Assert.Equal("Search engines", Title(set[0]));
            set.SortKeys = "";
            set.RetrieveReversed = false;
            // With sorting and reversal off, ranked order puts Learning to search first; it is the
            // only record with two hits.
            set.SortRanked = true;
            set.ClearCache();
            Assert.Equal("Learning to search", Title(set[0]));
        }
    }
}
