/*
 * Tests output formats, entry forms and search forms on the shared server. LifeCycle takes a
 * factory that wraps a TdbControlObject in one form type and moves a form named LIFE through
 * create, read, update, copy, rename and delete. After each step it checks that every list it was
 * given shows the expected LIFE-prefixed names. The list arguments are functions, so each check
 * reads a fresh list. Other tests cover export with import-update, formatting BOOKS records into a
 * kernel window, and the error codes for bad calls.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

using TelraNo.Trip.Obsaria.Ccl;
using TelraNo.Trip.Obsaria.Control;
using TelraNo.Trip.Obsaria.Data;
using TelraNo.Trip.Obsaria.Database;
using TelraNo.Trip.Obsaria.Forms;
using TelraNo.Trip.Obsaria.Session;
using Xunit;

namespace TelraNo.Trip.Obsaria.Tests
{
    public class FormTests : IClassFixture<StandIn>
    {
        private readonly StandIn m_server;

        public FormTests(StandIn server)
        {
            m_server = server;
        }

        private TdbSession Login()
        {
            return m_server.Login(StandIn.Manager, StandIn.ManagerPassword);
        }

        private static TdbDatabaseDesign Books(TdbSession s)
        {
            TdbDatabaseDesign db = new TdbDatabaseDesign(s);
            db.Get("BOOKS");
            return db;
        }

        // The names of the forms in the list that start with prefix.
        private static string Mine(TdbControlObjectList list, string prefix)
        {
            // Filtering by prefix keeps forms left by other tests out of the comparison. When
            // nothing matches, the result is "".
            return string.Join(",", list.Select(ob => ob.Name).Where(n => n.StartsWith(prefix)));
        }

        // Create, Get into a new object, Put, Copy, Rename and Delete one form; every list
        // given must show each change.
        private static void LifeCycle(TdbSession s, Func<TdbControlObject, TdbFormat> make, string db,
            params Func<TdbControlObjectList>[] lists)
        {
            // Each list function is called again at every check, so the lists reflect the server's
            // current state.
            Action<string> listed = names => Assert.All(lists, l => Assert.Equal(names, Mine(l(), "LIFE")));
            TdbFormat form = make(new TdbControlObject());
            form.Content = new[] { "TITLE", "", "AUTHOR" };
            form.Comment = "first";
            // A null db marks search forms, which are created and read without a database.
            if (db == null) form.Create("LIFE"); else form.Create("LIFE", db);
            Assert.Equal("SYSTEM", form.Owner);
            listed("LIFE");

            TdbFormat back = make(new TdbControlObject());
            if (db == null) back.Get("LIFE"); else back.Get("LIFE", db);
            Assert.Equal(new[] { "TITLE", "", "AUTHOR" }, back.Content);
            Assert.Equal("first", back.Comment);
            back.Content = new[] { "AUTHOR" };
            back.Comment = "second";
            back.Put();
            // Reading again replaces the lines held.
            back.Get();
            Assert.Equal(new[] { "AUTHOR" }, back.Content);
            // An entry looked up from a list with type Unknown can be wrapped and read like a
            // created form.
            TdbFormat again = make(lists[0]().Get("LIFE", TdbControlObjectType.Unknown));
            again.Get();
            Assert.Equal(new[] { "AUTHOR" }, again.Content);
            Assert.All(lists, l => Assert.Equal("second", l().Get("LIFE", TdbControlObjectType.Unknown).Comment));

            TdbControlObject copy = new TdbControlObject();
            // The copy object receives the new name. Rename changes back's name in place. The
            // final Delete on the wrapped copy leaves no LIFE forms behind.
            back.Copy(db, "LIFE2", copy);
            Assert.Equal("LIFE2", copy.Name);
            back.Rename("LIFE3");
            Assert.Equal("LIFE3", back.Name);
            listed("LIFE2,LIFE3");
            back.Delete();
            listed("LIFE2");
            make(copy).Delete();
            listed("");
        }

        [Fact]
        public void OutputFormatLifeCycle()
        {
            TdbSession s = Login();
            LifeCycle(s, ob => new TdbOutputFormat(s, ob), "BOOKS",
                () => new TdbOutputFormatList(s, "BOOKS"), () => Books(s).OutputFormats);
            s.Logout();
        }

        [Fact]
        public void EntryFormLifeCycle()
        {
            TdbSession s = Login();
            LifeCycle(s, ob => new TdbEntryForm(s, ob), "BOOKS",
                () => new TdbEntryFormList(s, "BOOKS"), () => Books(s).EntryForms);
            s.Logout();
        }

        [Fact]
        public void SearchFormLifeCycle()
        {
            TdbSession s = Login();
            LifeCycle(s, ob => new TdbSearchForm(s, ob), null, () => new TdbSearchFormList(s));
            s.Logout();
        }

        [Fact]
        public void ExportThenImportUpdateIntoTheSameAndAnotherName()
        {
            TdbSession s = Login();
            string file = Path.GetTempFileName();
            TdbOutputFormat form = new TdbOutputFormat(s);
            form.Content = new[] { "TITLE", "AUTHOR" };
            form.Comment = "Export me";
            form.Create("EXPO", "BOOKS");
            // The export holds TITLE and AUTHOR. Putting PAGES afterwards lets the imports below
            // show that they restore the exported content.
            form.Export(file, Encoding.UTF8);
            form.Content = new[] { "PAGES" };
            form.Put();

            // With only a file, the import overwrites EXPO itself. With a name and database, the
            // same file produces EXPO2.
            form.ImportUpdate(file);
            form.ImportUpdate(file, "EXPO2", "BOOKS");
            foreach (string name in new[] { "EXPO", "EXPO2" })
            {
                TdbOutputFormat back = new TdbOutputFormat(s);
                back.Get(name, "BOOKS");
                Assert.Equal(new[] { "TITLE", "AUTHOR" }, back.Content);
                Assert.Equal("Export me", back.Comment);
            }
            Assert.Equal("EXPO,EXPO2", Mine(new TdbOutputFormatList(s, "BOOKS"), "EXPO"));
            File.Delete(file);
            s.Logout();
        }

        [Fact]
        public void TestFormatsTheRecordsIntoAWindow()
        {
            TdbSession s = Login();
            TdbDatabaseDesign books = Books(s);
            foreach (string[] book in new[] { new[] { "Dune", "Herbert" }, new[] { "Emma", "Austen" } })
            {
                // Records are built from the BOOKS design, so Head can be indexed by field name
                // before Commit.
                TdbRecord rec = new TdbRecord(s, books, true);
                rec.Head["TITLE"].AppendValue(book[0]);
                rec.Head["AUTHOR"].AppendValue(book[1]);
                rec.Commit();
            }
            TdbOutputFormat form = new TdbOutputFormat(s);
            form.Database = "BOOKS";
            // Field names are replaced by each record's values and "by" stays literal. PAGES has
            // no value and gives no line, and "" adds a blank line after each record.
            form.Content = new[] { "TITLE", "by", "AUTHOR", "PAGES", "" };
            TdbKernelWindow window = new TdbKernelWindow(s);
            // The form is never created; Test uses only its Database and Content.
            form.Test(window);
            Assert.Equal(new[] { "Dune", "by", "Herbert", "", "Emma", "by", "Austen", "" }, window.Lines);
            // With a search set current, only its records are formatted; the lines are replaced.
            TdbSearch search = new TdbSearch(s);
            search.Execute("BASE BOOKS");
            search.Execute("FIND TITLE=Emma");
            form.Test(window);
            Assert.Equal(new[] { "Emma", "by", "Austen", "" }, window.Lines);
            s.Logout();
        }

        [Fact]
        public void MistakesAreRefused()
        {
            TdbSession s = Login();
            TdbOutputFormat form = new TdbOutputFormat(s);
            // An empty name, a creation without a database and a search form read with a database
            // are all refused with -6.
            Assert.Equal(-6, StandIn.Code(() => form.Create("", "BOOKS")));
            Assert.Equal(-6, StandIn.Code(() => form.Create("NODB")));
            Assert.Equal(-6, StandIn.Code(() => new TdbSearchForm(s).Get("QUICK", "BOOKS")));
            // Without Database set, Test is refused.
            Assert.Equal(TdbError.FORM_BAD_CONTROL_OBJECT, StandIn.Code(() => form.Test(new TdbKernelWindow(s))));
            // The test expects an output format named SHORT to exist already in BOOKS.
            Assert.Equal(XpiServer.Dispatcher.ErrExists, StandIn.Code(() => form.Create("SHORT", "BOOKS")));
            Assert.Equal(XpiServer.Dispatcher.ErrNotFound, StandIn.Code(() => form.Get("NOSUCH", "BOOKS")));
            Assert.Equal(XpiServer.Dispatcher.ErrNotFound, StandIn.Code(() => form.Create("NEW", "NOSUCH")));
            s.Logout();
        }
    }
}
