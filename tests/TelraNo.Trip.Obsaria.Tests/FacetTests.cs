/*
 * Tests facet counting over a small GOODS database held by the shared server fixture. Each test
 * gets a session from Goods, which builds the database and its five records only when GOODS is not
 * yet listed, so all tests see the same data. Get adds facets to a TdbFacetSet, points any facet
 * that has no search set at GOODS, runs the set and formats only the first facet's values as a
 * comma-joined string. Find supplies search-set numbers that narrow a facet to the records a query
 * matched.
 */
using System;
using System.Linq;

using TelraNo.Trip.Obsaria.Control;
using TelraNo.Trip.Obsaria.Data;
using TelraNo.Trip.Obsaria.Database;
using TelraNo.Trip.Obsaria.Facet;
using TelraNo.Trip.Obsaria.Session;
using Xunit;
using XpiServer;

namespace TelraNo.Trip.Obsaria.Tests
{
    public class FacetTests : IClassFixture<StandIn>
    {
        private readonly StandIn m_server;

        public FacetTests(StandIn server)
        {
            m_server = server;
        }

        // GOODS: five records with a colour, a note, classes and key-value pairs.
        private TdbSession Goods()
        {
            TdbSession s = m_server.Login(StandIn.Manager, StandIn.ManagerPassword);
            // Setup runs once across tests sharing the fixture; every count asserted below depends
            // on the five records being added only one time.
            if (new TdbDatabaseList(s, "GOODS").Count > 0) return s;
            TdbDatabaseDesign d = new TdbDatabaseDesign(s);
            d.Name = "GOODS";
            foreach (string f in new[] { "COLOUR", "NOTE", "INT___CLASS_NAMES", "PROP_NAME", "PROP_VALUE" })
            {
                TdbFieldDesign field = new TdbFieldDesign();
                field.Name = f;
                // NOTE is the only TEXT field, and its terms come back as single words (WOOD,
                // WOOL); the other fields are PHRASE.
                field.Type = f == "NOTE" ? "TEXT" : "PHRASE";
                d.AddField(field);
            }
            d.Put();
            // Across the five records: red three times and blue and green once each; Clothing in
            // three, Furniture and Sale in two each.
            Good(s, "red", "soft wool", "Clothing", "size|material", "L|wool");
            Good(s, "red", "hard wood", "Furniture", "size", "M");
            Good(s, "blue", "soft cotton", "Clothing|Sale", "size", "L");
            Good(s, "green", "wood", "Furniture", "material", "wood");
            Good(s, "red", "cotton", "Clothing|Sale", "size", "S");
            return s;
        }

        /// <summary>
        /// Values go in field order and each one is split on '|', so "size|material" with "L|wool"
        /// writes two names paired by position with two values. Fewer than five values throws when
        /// indexed.
        /// </summary>
        private static void Good(TdbSession s, params string[] values)
        {
            TdbRecord rec = new TdbRecord(s);
            rec.Database = "GOODS";
            string[] fields = { "COLOUR", "NOTE", "INT___CLASS_NAMES", "PROP_NAME", "PROP_VALUE" };
            for (int i = 0; i < fields.Length; i++)
                rec.Head.CreateField(fields[i], i == 1 ? TdbFieldType.TextField : TdbFieldType.PhraseField).AppendValues(values[i].Split('|'));
            rec.Commit();
        }

        // The number of the search set a FIND in GOODS makes.
        private static int Find(TdbSession s, string query)
        {
            // BASE must run before FIND so the query searches GOODS; facets take the resulting
            // SearchId as their SearchSet.
            TdbSearch search = new TdbSearch(s);
            search.Execute("BASE GOODS");
            search.Execute("FIND " + query);
            return search.LastSearchSet.SearchId;
        }

        // Gets the facets over GOODS and returns the first one's values as "name:recs[/baseline]".
        private static string Get(TdbSession s, params TdbFacet[] facets)
        {
            TdbFacetSet set = new TdbFacetSet(s);
            foreach (TdbFacet f in facets)
            {
                // A facet still holding a negative SearchSet has no set, so it counts over the
                // whole database; facets narrowed by Find keep their set.
                if (f.SearchSet < 0) f.Database = "GOODS";
                set.Add(f);
            }
            set.Get();
            // Each value is written as its text, a colon and RecordCount, plus "/BaselineCount"
            // only when the baseline is valid, for example "red:1/3".
            return string.Join(",", set[0].Select(v => v + ":" + v.RecordCount + (v.IsBaselineValid ? "/" + v.BaselineCount : "")));
        }

        [Fact]
        public void FieldTermFacetOverDatabaseAndSearchSet()
        {
            TdbSession s = Goods();
            TdbFieldTermFacet colour = new TdbFieldTermFacet("COLOUR");
            // All three values still come back and ValueCount is 3, so FetchSize doesn't cap what
            // the facet returns.
            colour.FetchSize = 2;
            Assert.Equal("blue:1,green:1,red:3", Get(s, colour));
            Assert.Equal(3, colour.ValueCount);
            // The pattern's '?' matches one character: "hard wood" and "wood" give WOOD:2, and
            // "soft wool" gives WOOL:1.
            Assert.Equal("WOOD:2,WOOL:1", Get(s, new TdbFieldTermFacet("NOTE", "WOO?")));

            TdbFieldTermFacet narrow = new TdbFieldTermFacet("COLOUR");
            // "soft" matches the red wool record and the blue cotton one, so each colour counts 1
            // and green drops out.
            narrow.SearchSet = Find(s, "soft");
            Assert.Equal("blue:1,red:1", Get(s, narrow));
        }

        [Fact]
        public void ClassificationAndKeyValueFacets()
        {
            TdbSession s = Goods();
            // The counts match the class values written by Good: Clothing in three records,
            // Furniture and Sale in two each.
            Assert.Equal("Clothing:3,Furniture:2,Sale:2", Get(s, new TdbClassificationFacet("classes")));
            // Size pairs are L, M, L and S, so L counts 2. The second facet's "w??l" keeps wool
            // and drops wood.
            Assert.Equal("L:2,M:1,S:1", Get(s, new TdbKvpFacet("PROP_NAME", "PROP_VALUE", "size")));
            Assert.Equal("wool:1", Get(s, new TdbKvpFacet("PROP_NAME", "PROP_VALUE", "material", "w??l")));
        }

        [Fact]
        public void SearchFacetCountsEachQueryInTheSet()
        {
            TdbSession s = Goods();
            TdbSearchFacet f = new TdbSearchFacet("queries");
            // Queries may be given with or without FIND.
            f.Add("soft", "FIND soft");
            f.Add("wood", "wood");
            f.Add("red", "FIND COLOUR=red OR NOTE=hard");
            // The set holds records 1, 3 and 5. "soft" hits 1 and 3, giving 2. "wood" notes are in
            // 2 and 4, both outside the set, giving 0. Red or "hard" hits 1, 2 and 5, of which 1
            // and 5 are in the set, giving 2.
            f.SearchSet = Find(s, "cotton OR wool");
            TdbFieldTermFacet colour = new TdbFieldTermFacet("COLOUR");
            Assert.Equal("soft:2,wood:0,red:2", Get(s, f, colour));
            // Only the first facet is formatted, but the second one added to the same set was
            // computed too.
            Assert.Equal(3, colour.ValueCount);
        }

        [Fact]
        public void SortOrdersAndFrequencyLimits()
        {
            TdbSession s = Goods();
            TdbFieldTermFacet f = new TdbFieldTermFacet("COLOUR");
            f.SortOrder = TdbFacetSortOrder.FrequencyDescending;
            // Frequency ties fall back to ascending value order, which puts blue before green.
            Assert.Equal("red:3,blue:1,green:1", Get(s, f));
            f.SortOrder = TdbFacetSortOrder.FrequencyAscending;
            Assert.Equal("blue:1,green:1,red:3", Get(s, f));
            f.SortOrder = TdbFacetSortOrder.ValueDescending;
            Assert.Equal("red:3,green:1,blue:1", Get(s, f));
            // With limits 0 and 1 only counts up to 1 pass; with 2 and 0 the upper bound is open
            // and only red:3 remains. The value-descending order still applies.
            f.SetFrequencyLimits(0, 1);
            Assert.Equal("green:1,blue:1", Get(s, f));
            f.SetFrequencyLimits(2, 0);
            Assert.Equal("red:3", Get(s, f));
            TdbClassificationFacet c = new TdbClassificationFacet("classes");
            // Equal limits keep only values counted exactly twice.
            c.SetFrequencyLimits(2, 2);
            Assert.Equal("Furniture:2,Sale:2", Get(s, c));
        }

        [Fact]
        public void BaselineCountsStandBesideTheNarrowerSet()
        {
            TdbSession s = Goods();
            TdbFieldTermFacet f = new TdbFieldTermFacet("COLOUR");
            // Registering stores whole-database counts but doesn't show them, so the output has no
            // "/" parts.
            f.RegisterBaseline = true;
            Assert.Equal("blue:1,green:1,red:3", Get(s, f));

            f = new TdbFieldTermFacet("COLOUR");
            f.UseBaseline = true;
            // Against the "soft" set, colours found only in the baseline appear with count 0.
            f.SearchSet = Find(s, "soft");
            // green is only in the baseline: at the end.
            Assert.Equal("blue:1/1,red:1/3,green:0/1", Get(s, f));
            // With BaselineAtEnd off, baseline-only values are merged into the value order.
            f.BaselineAtEnd = false;
            Assert.Equal("blue:1/1,green:0/1,red:1/3", Get(s, f));
            // Resetting registers the baseline again from the current set, so only blue and red
            // remain, each with baseline 1.
            f.ResetBaseline = true;
            Assert.Equal("blue:1/1,red:1/1", Get(s, f));

            // A fresh facet set on the same session removes the stored baselines, so using one
            // without a reset fails with ErrNotFound.
            new TdbFacetSet(s).RemoveBaselines();
            f.ResetBaseline = false;
            Assert.Equal(Dispatcher.ErrNotFound, StandIn.Code(() => Get(s, f)));
        }

        [Fact]
        public void ClearAndCloseEmptyTheSetAndKeepBaselines()
        {
            TdbSession s = Goods();
            TdbFacetSet set = new TdbFacetSet(s);
            TdbFieldTermFacet f = new TdbFieldTermFacet("COLOUR");
            f.Database = "GOODS";
            f.RegisterBaseline = true;
            // The named baseline lets a different facet object, g below, use these counts later.
            f.BaselineKey = "kept";
            TdbSearchFacet q = new TdbSearchFacet("queries");
            q.Add("soft", "soft");
            q.Database = "GOODS";
            set.Add(f);
            set.Add(q);
            set.Get();
            // Clear empties the set and each facet's values; running the emptied set gives code
            // -999.
            set.Clear(false);
            Assert.Equal(new[] { 0, 0, 0 }, new[] { set.FacetCount, f.ValueCount, q.ValueCount });
            Assert.Equal(-999, StandIn.Code(() => set.Get()));

            // A cleared search facet takes new queries.
            q.Add("red", "COLOUR=red");
            // The earlier "soft" query is gone; only the newly added one is counted.
            Assert.Equal("red:3", Get(s, q));
            set.Add(f);
            set.Get();
            set.Close();
            Assert.Equal(new[] { 0, 0 }, new[] { set.FacetCount, f.ValueCount });

            TdbFieldTermFacet g = new TdbFieldTermFacet("COLOUR");
            g.UseBaseline = true;
            g.BaselineKey = "kept";
            // The "kept" baseline outlives both Clear and Close, and it holds whole-database
            // counts.
            Assert.Equal("blue:1/1,green:1/1,red:3/3", Get(s, g));
        }

        [Fact]
        public void MistakesTheCodeChecks()
        {
            TdbSession s = Goods();
            TdbSearchFacet f = new TdbSearchFacet("queries");
            // A search facet refuses this sort order with code -10, and an empty field name is
            // refused in the constructor.
            Assert.Equal(-10, StandIn.Code(() => f.SortOrder = TdbFacetSortOrder.ValueAscending));
            Assert.Equal(TdbException.ITX_INVALID_ARGUMENT, StandIn.Code(() => new TdbFieldTermFacet("")));
            // A whitespace-only query is accepted by Add and refused only when the set is run.
            f.Add("empty", " ");
            f.SearchSet = Find(s, "soft");
            Assert.Equal(TdbException.ITX_INVALID_ARGUMENT, StandIn.Code(() => Get(s, f)));
            TdbFieldTermFacet colour = new TdbFieldTermFacet("COLOUR");
            Get(s, colour);
            // COLOUR has three values, so index 3 is out of range.
            Assert.Equal(TdbException.ITX_INVALID_ARGUMENT, StandIn.Code(() => colour.GetValue(3)));
        }
    }
}
