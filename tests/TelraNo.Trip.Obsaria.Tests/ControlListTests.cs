/*
 * Tests the control-object list classes, which query the StandIn server over a logged-in session
 * and are read straight after construction. The lists cover databases, fields, users, groups,
 * group members, procedures, access holders, classification schemes and forms. Names joins item
 * names in list order, so one string check covers both content and order. What a list holds
 * depends on the login: the manager sees every database, ALICE only what her groups grant, and
 * CAROL nothing on AUDIT. Refusals are read as codes through StandIn.Code and compared with
 * Dispatcher constants or -6.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TelraNo.Trip.Obsaria.Control;
using TelraNo.Trip.Obsaria.Session;
using Xunit;

namespace TelraNo.Trip.Obsaria.Tests
{
    /// <summary>
    /// xUnit builds one StandIn for all tests in this class and hands it to each instance's
    /// constructor.
    /// </summary>
    public class ControlListTests : IClassFixture<StandIn>
    {
        private readonly StandIn m_server;

        public ControlListTests(StandIn server)
        {
            m_server = server;
        }

        private static string Names(IEnumerable<TdbControlObject> list)
        {
            // The names are joined with commas and no spaces, and an empty list gives an empty
            // string.
            return string.Join(",", list.Select(ob => ob.Name));
        }

        /// <summary>
        /// Maps each object to "NAME:X", where X is the ObjectType value read as a character. A
        /// user shows U and a group G, and in access lists the database BOOKS shows D while the
        /// thesaurus SUBJECTS shows T.
        /// </summary>
        private class NameAndType : TdbTransformer
        {
            public object Transform(object obj)
            {
                TdbControlObject ob = (TdbControlObject)obj;
                return ob.Name + ":" + (char)ob.ObjectType;
            }
        }

        [Fact]
        public void DatabaseListFiltersAndFindsByName()
        {
            TdbSession s = m_server.Login(StandIn.Manager, StandIn.ManagerPassword);
            TdbDatabaseList all = new TdbDatabaseList(s);
            // The manager sees all seven databases, in alphabetical order.
            Assert.Equal("AUDIT,BOOKFORMS,BOOKS,JOURNAL,SAMPLES,SUBJECTS,TOPICS", Names(all));
            // Contains ignores case, so "books" finds BOOKS.
            Assert.True(all.Contains("books"));
            // Get ignores case in the name but also matches on type, so asking for SUBJECTS as a
            // Base returns null.
            TdbControlObject thes = all.Get("Subjects", TdbControlObjectType.Thesaurus);
            Assert.True(thes.IsThesaurus && !thes.IsDatabase);
            Assert.Equal("SYSTEM", thes.Owner);
            Assert.Equal("Subject thesaurus", thes.Comment);
            Assert.Null(all.Get("SUBJECTS", TdbControlObjectType.Base));
            Assert.False(all.Contains("SUBJECTS", TdbControlObjectType.Cluster));
            // The Demonstration extended type leaves only SAMPLES, and the NoBaf list type drops
            // BOOKFORMS.
            Assert.Equal("SAMPLES", Names(new TdbDatabaseList(s, TdbExtendedDatabaseType.Demonstration)));
            Assert.DoesNotContain("BOOKFORMS", Names(new TdbDatabaseList(s, TdbExtendedDatabaseType.Any, TdbDatabaseListType.NoBaf)));
            // A name filter ignores case. Passing true instead of false as the last argument for
            // the same name gives an empty list.
            Assert.Equal("BOOKFORMS", Names(new TdbDatabaseList(s, "bookforms", false)));
            Assert.Equal(0, new TdbDatabaseList(s, "BOOKFORMS", true).Count);
            s.Logout();
        }

        [Fact]
        public void DatabaseListShowsOnlyWhatTheUserMayAccess()
        {
            // ALICE holds rights only through her group and public; CAROL's rights on AUDIT are NONE.
            TdbSession s = m_server.Login(StandIn.User, StandIn.UserPassword);
            // ALICE sees three of the seven databases, all reached through her group or public.
            Assert.Equal("BOOKS,SUBJECTS,TOPICS", Names(new TdbDatabaseList(s)));
            // Asking for the fields of a database she cannot access fails in the constructor with
            // ErrNoRights.
            Assert.Equal(XpiServer.Dispatcher.ErrNoRights, StandIn.Code(() => new TdbDatabaseFieldList(s, "SAMPLES")));
            s.Logout();
            s = m_server.Login("CAROL", "keeper");
            // A NONE right hides the database, so the filtered list is empty rather than refused.
            Assert.Equal(0, new TdbDatabaseList(s, "AUDIT").Count);
            s.Logout();
        }

        [Fact]
        public void FieldListByType()
        {
            TdbSession s = m_server.Login(StandIn.Manager, StandIn.ManagerPassword);
            TdbDatabaseFieldList fields = new TdbDatabaseFieldList(s, "BOOKS");
            // Fields come in the database's own order, not sorted by name.
            Assert.Equal("ID,TITLE,AUTHOR,ABSTRACT,PAGES,PRICE,PUBLISHED", Names(fields));
            Assert.Equal(TdbControlObjectType.Field, fields[0].ObjectType);
            Assert.Equal("BOOKS", fields[0].Database);
            // The type list holds TextField, a 0 and DateField. With true, only ABSTRACT and
            // PUBLISHED come back, so the 0 adds no field.
            List<int> types = new List<int> { (int)TdbFieldType.TextField, 0, (int)TdbFieldType.DateField };
            Assert.Equal("ABSTRACT,PUBLISHED", Names(new TdbDatabaseFieldList(s, "BOOKS", types, true)));
            // The single-type overload with false picks out the one IntegerField, PAGES.
            Assert.Equal("PAGES", Names(new TdbDatabaseFieldList(s, "BOOKS", (int)TdbFieldType.IntegerField, false)));
            Assert.Equal(XpiServer.Dispatcher.ErrNotFound, StandIn.Code(() => new TdbDatabaseFieldList(s, "NOSUCH")));
            s.Logout();
        }

        [Fact]
        public void UserListsManagedUsersAndManagers()
        {
            TdbSession s = m_server.Login(StandIn.Manager, StandIn.ManagerPassword);
            // The default list shows the users the manager manages, without SYSTEM or CAROL.
            Assert.Equal("ALICE,BOB,DAVE", Names(new TdbUserList(s)));
            // The integer argument selects a category: 1 and 2 give different sets, and 4 makes
            // the constructor fail with code -6.
            Assert.Equal("CAROL,SYSTEM", Names(new TdbUserList(s, 1, false, true)));
            Assert.Equal("BOB,SYSTEM", Names(new TdbUserList(s, 2, false, true)));
            Assert.Equal(-6, StandIn.Code(() => new TdbUserList(s, 4, false, false)));
            s.Logout();
            // A user without rights manages nobody; SELF adds the caller.
            s = m_server.Login(StandIn.User, StandIn.UserPassword);
            // ALICE manages nobody, so her default list is empty rather than refused.
            Assert.Equal(0, new TdbUserList(s).Count);
            Assert.Equal("ALICE", Names(new TdbUserList(s, true, false)));
            s.Logout();
        }

        [Fact]
        public void GroupsAndTheirMembers()
        {
            TdbSession s = m_server.Login(StandIn.User, StandIn.UserPassword);
            TdbControlObjectList mine = new TdbGroupList(s);
            // The default list is the caller's own groups, public included, listed after READERS.
            Assert.Equal("READERS,public", Names(mine));
            Assert.Equal(TdbControlObjectType.Group, mine[0].ObjectType);
            // A null name with false leaves public out.
            Assert.Equal("READERS", Names(new TdbGroupList(s, null, false)));
            Assert.Equal("READERS,STAFF", Names(new TdbGroupList(s, "BOB", false, true)));
            // The group name is matched without regard to case.
            Assert.Equal("BOB,CAROL", Names(new TdbGroupMemberList(s, "staff")));
            // Every one of the five users belongs to public.
            Assert.Equal("ALICE,BOB,CAROL,DAVE,SYSTEM", Names(new TdbPublicMemberList(s)));
            Assert.Equal(XpiServer.Dispatcher.ErrNotFound, StandIn.Code(() => new TdbGroupMemberList(s, "NOSUCH")));
            s.Logout();
        }

        [Fact]
        public void ProceduresOfAUserOrGroup()
        {
            TdbSession s = m_server.Login(StandIn.User, StandIn.UserPassword);
            TdbProcedureList procs = new TdbProcedureList(s, StandIn.User);
            Assert.Equal("DAILY", Names(procs));
            Assert.Equal(TdbControlObjectType.Procedure, procs[0].ObjectType);
            Assert.Equal("Daily search", procs[0].Comment);
            // A TdbControlObject of Group type selects that group's procedures instead of a
            // user's.
            Assert.Equal("NEWTITLES", Names(new TdbProcedureList(s, new TdbControlObject("READERS", TdbControlObjectType.Group))));
            Assert.Equal(XpiServer.Dispatcher.ErrNotFound, StandIn.Code(() => new TdbProcedureList(s, "NOSUCH")));
            s.Logout();
        }

        [Fact]
        public void WhoMayAccessAndWhatTheyMayAccess()
        {
            TdbSession s = m_server.Login(StandIn.Manager, StandIn.ManagerPassword);
            TdbDatabaseAccessList holders = new TdbDatabaseAccessList(s, "BOOKS");
            // BOOKS is held by one user and two groups, each tagged with its type character by
            // NameAndType.
            Assert.Equal("DAVE:U,READERS:G,STAFF:G", string.Join(",", holders.Transform(new NameAndType()).Cast<string>()));
            // AUDIT has no holders, and ALICE holds no rights of her own.
            Assert.Equal(0, new TdbDatabaseAccessList(s, "AUDIT").Count);
            Assert.Equal(0, new TdbUserAccessList(s, StandIn.User).Count);
            // Rights through groups (READERS, public) count only when asked for.
            Assert.Equal("BOOKS:D,SUBJECTS:T,TOPICS:D", string.Join(",",
                new TdbUserAccessList(s, StandIn.User, true).Transform(new NameAndType()).Cast<string>()));
            // DAVE holds his BOOKS right directly, so false is enough to list it.
            Assert.Equal("BOOKS", Names(new TdbUserAccessList(s, "DAVE", false)));
            Assert.Equal("BOOKS", Names(new TdbGroupAccessList(s, "STAFF")));
            // Public's rights match the SUBJECTS and TOPICS that ALICE reaches through public.
            Assert.Equal("SUBJECTS,TOPICS", Names(new TdbPublicAccessList(s)));
            Assert.Equal(XpiServer.Dispatcher.ErrNotFound, StandIn.Code(() => new TdbGroupAccessList(s, "NOSUCH")));
            s.Logout();
        }

        [Fact]
        public void ClassificationSchemes()
        {
            TdbSession s = m_server.Login(StandIn.User, StandIn.UserPassword);
            TdbClassificationSchemesList schemes = new TdbClassificationSchemesList(s);
            // Only TOPICS is a classification scheme among the databases ALICE sees.
            Assert.Equal("TOPICS", Names(schemes));
            Assert.Equal("Topic classification scheme", schemes[0].Comment);
            s.Logout();
        }

        [Fact]
        public void RefreshRereadsAndTransformMapsEachObject()
        {
            TdbSession s = m_server.Login(StandIn.Manager, StandIn.ManagerPassword);
            TdbGroupMemberList members = new TdbGroupMemberList(s, "READERS");
            // Refresh sends the stored request again, and the members stay the same.
            members.Refresh();
            Assert.Equal("ALICE,DAVE", Names(members));
            Assert.Equal(new[] { "ALICE:U", "DAVE:U" }, members.Transform(new NameAndType()).Cast<string>());
            // A copy has no request to resend.
            TdbControlObjectList copy = new TdbControlObjectList(members);
            // The copy keeps the two items but not the request, so Refresh on it fails with -6.
            Assert.Equal(2, copy.Count);
            Assert.Equal(-6, StandIn.Code(() => copy.Refresh()));
            s.Logout();
        }

        [Fact]
        public void FormListsPerDatabaseAndSearchForms()
        {
            TdbSession s = m_server.Login(StandIn.Manager, StandIn.ManagerPassword);
            TdbOutputFormatList formats = new TdbOutputFormatList(s, "BOOKS");
            Assert.Equal("FULL,SHORT", Names(formats));
            Assert.Equal("BOOKS", formats[1].Database);
            Assert.Equal(TdbControlObjectType.OutputFormat, formats[1].ObjectType);
            // Get reuses the same list object and replaces its items with the SUBJECTS formats.
            formats.Get("SUBJECTS");
            Assert.Equal("TERMS", Names(formats));
            Assert.Equal("NEWBOOK", Names(new TdbEntryFormList(s, "BOOKS")));
            // Search forms are listed without naming a database.
            Assert.Equal("QUICK", Names(new TdbSearchFormList(s)));
            s.Logout();
        }
    }
}
