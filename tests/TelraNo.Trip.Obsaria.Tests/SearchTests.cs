using System;
using System.Linq;

using TelraNo.Trip.Obsaria.Ccl;
using TelraNo.Trip.Obsaria.Data;
using TelraNo.Trip.Obsaria.Session;
using Xunit;

namespace TelraNo.Trip.Obsaria.Tests
{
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
            if (cmd.HistoryUpdates[0].RecordCount > 0) return s;
            Book(s, "Learning to search", "Ada Lovelace", "How to search text databases quickly.");
            Book(s, "Gardening for beginners", "Tom Green", "Plants and soil, with search tips.");
            Book(s, "Search engines", "Ada Lovelace", "Indexes and ranking.");
            return s;
        }

        private TdbSearch Books(out TdbSession s)
        {
            s = Books();
            TdbSearch search = new TdbSearch(s);
            search.Execute("BASE BOOKS");
            return search;
        }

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
            TdbSession s;
            TdbSearch search = Books(out s);
            search.Execute("{_FIN} search");
            TdbSearchSet set = search.LastSearchSet;
            Assert.Equal(TdbCclCommandType.HistoryUpdate, search.CommandType);
            Assert.Equal(1, search.LastSearchSetCount);
            Assert.Equal(new[] { 3L, 4L }, new[] { set.LongRecordCount, set.LongHitCount });
            Assert.Equal("BOOKS", search.CurrentBase);
            Assert.Equal("BOOKS", set.Database);
            Assert.Equal("FIND search", set.ParsedCommand);
            Assert.Same(set, search.GetSearchSetById(set.SearchId));
            Assert.Equal(set, search.SearchSets.Last());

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
            TdbSession s;
            TdbSearch search = Books(out s);
            search.Execute("FIND gardening");
            int garden = search.LastSearchSet.SearchId;
            search.Execute("FIND ranking");
            Assert.Equal(TdbKernelWindowType.History, search.AffectedWindow.Type);
            Assert.EndsWith("hits: FIND ranking", search.AffectedWindow.Lines.Last());
            search.HistoryDelta = true;
            search.Execute("FIND {_SXX}=" + garden + " {_ORX} {_SXX}=" + search.LastSearchSet.SearchId);
            Assert.Null(search.AffectedWindow);
            Assert.Equal(2, search.LastSearchSet.RecordCount);
            Assert.Equal(4, search.SearchSetCount);

            search.GetSearchSetById(garden).Delete();
            Assert.True(search.HistoryReplaced);
            Assert.Null(search.GetSearchSetById(garden));
            Assert.Equal(3, search.SearchSetCount);
            search.Execute("{_DEL} ALL");
            Assert.Equal(TdbCclCommandType.HistoryReplace, search.CommandType);
            Assert.Equal(0, search.SearchSetCount);

            search.Execute("FIND ada");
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
            cmd.CheckPoint();
            cmd.ExecDirect("FIND search");
            int number = cmd.HistoryUpdates[0].SearchId;
            cmd.RollbackToCheckPoint();
            cmd.ExecDirect("FIND ada");
            Assert.Equal(number, cmd.HistoryUpdates[0].SearchId);
            Assert.Equal(2, cmd.HistoryUpdates[0].RecordCount);
        }

        [Fact]
        public void DisplayFillsAMappedWindow()
        {
            TdbSession s = Books();
            TdbCclCommand cmd = new TdbCclCommand(s);
            TdbKernelWindow w = new TdbKernelWindow(s, TdbKernelWindowType.Display, 3, 80);
            cmd.MapKernelWindow(w);
            cmd.ExecDirect("BASE BOOKS");
            cmd.ExecDirect("FIND ada");
            cmd.ExecDirect("DISPLAY");
            Assert.Same(w, cmd.AffectedWindow);
            Assert.True(w.IsAtTop && w.IsScrolling);
            Assert.Equal("Record 1 of 2 in BOOKS|TITLE: Learning to search|AUTHOR: [Ada] Lovelace", w.ToFormattedString("[", "]", "|"));
            Assert.Equal(new[] { 2, 8, 3 }, new[] { w.Hits[0].Line, w.Hits[0].Start, w.Hits[0].Length });
            Assert.Contains("{\\f1\\fs20\\cf1 Ada}", w.ToRtfString(new TdbKernelWindowFont(), new TdbKernelWindowFont()));
            w.ScrollDown();
            Assert.StartsWith("ABSTRACT:", w.Lines[0]);
            w.ScrollNext();
            Assert.Equal("Record 2 of 2 in BOOKS", w.Lines[0]);
            w.ScrollUp();
            w.ScrollPrevious();
            Assert.True(w.IsAtTop);
            w.Close();
            Assert.Equal(XpiServer.Dispatcher.ErrNotFound, StandIn.Code(() => w.ScrollDown()));
        }

        [Fact]
        public void XPathSearchesAField()
        {
            TdbSession s;
            TdbSearch search = Books(out s);
            search.ExecuteXPath("/BOOKS//AUTHOR[.='Ada Lovelace']");
            Assert.Equal(2, search.LastSearchSet.RecordCount);
        }

        [Fact]
        public void SearchSetRecordsAreFetchedInOrder()
        {
            TdbSession s;
            TdbSearch search = Books(out s);
            search.Execute("FIND search");
            TdbSearchSet set = search.LastSearchSet;
            Assert.Equal(new[] { "Learning to search", "Gardening for beginners", "Search engines" },
                set.Cast<TdbRecord>().Select(Title));
            Assert.Equal("Search engines", Title(set[2]));

            TdbRecord template = new TdbRecord(s);
            template.AddToTemplate("TITLE");
            set.RetrievalTemplate = template;
            set.SortKeys = "TITLE";
            set.ClearCache();
            Assert.Equal("Gardening for beginners", Title(set[0]));
            Assert.Null(set[0].Head["AUTHOR"]);
            set.RetrieveReversed = true;
            set.ClearCache();
            Assert.Equal("Search engines", Title(set[0]));
            set.SortKeys = "";
            set.RetrieveReversed = false;
            set.SortRanked = true;
            set.ClearCache();
            Assert.Equal("Learning to search", Title(set[0]));
        }
    }
}
