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

        // A search on BOOKS, which holds three books from the first call on.
        private TdbSearch Books(out TdbSession s)
        {
            s = m_server.Login(StandIn.Manager, StandIn.ManagerPassword);
            TdbSearch search = new TdbSearch(s);
            search.Execute("BASE BOOKS");
            if (search.LastSearchSet.RecordCount > 0) return search;
            Book(s, "Learning to search", "Ada Lovelace", "How to search text databases quickly.");
            Book(s, "Gardening for beginners", "Tom Green", "Plants and soil, with search tips.");
            Book(s, "Search engines", "Ada Lovelace", "Indexes and ranking.");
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
    }
}
