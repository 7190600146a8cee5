/*
 * Checks that a local session, which logs in through a native library, gives the same results as
 * TCP and web sessions against the shared StandIn server. The constructor puts the fixture's TCP
 * port into the process environment before any test logs in, because the library reads it from
 * there. The tests then compare database lists, records with non-ASCII text, and a large blob read
 * through the local session with the same data read over TCP or HTTP. A wrong password is expected
 * to surface as the server's bad-login code.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

using TelraNo.Trip.Obsaria.Comms;
using TelraNo.Trip.Obsaria.Control;
using TelraNo.Trip.Obsaria.Data;
using TelraNo.Trip.Obsaria.Database;
using TelraNo.Trip.Obsaria.Session;
using Xunit;
using XpiServer;

namespace TelraNo.Trip.Obsaria.Tests
{
    // Local sessions go through the stand-in kernel library (stubs/xpi), which relays to the
    // stand-in's TCP port.
    public class LocalSessionTests : IClassFixture<StandIn>
    {
        private readonly StandIn m_server;

        // The native library reads the process environment, which Environment does not change on Unix.
        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        public LocalSessionTests(StandIn server)
        {
            m_server = server;
            // Runs in each test's constructor, before Local logs in, so the library finds the
            // port; the overwrite flag of 1 replaces any earlier value.
            setenv("XPI_STANDIN_PORT", server.TcpPort.ToString(), 1);
        }

        private static TdbSession Local(string user, string password)
        {
            TdbSession s = new TdbLocalSession();
            s.Login(user, password);
            return s;
        }

        private static TdbDatabaseDesign Journal(TdbSession s)
        {
            TdbDatabaseDesign db = new TdbDatabaseDesign(s);
            db.Get("JOURNAL");
            return db;
        }

        private static TdbRecord Fetch(TdbSession s, int id)
        {
            // Reads a JOURNAL record by id through a new record object, so the result reflects
            // what the server stored.
            TdbRecord rec = new TdbRecord(s, Journal(s), false);
            rec.RecordId = id;
            rec.Get();
            return rec;
        }

        [Fact]
        public void LocalSessionLogsInReportsVersionsAndLogsOut()
        {
            TdbSession s = Local(StandIn.Manager, StandIn.ManagerPassword);
            Assert.Equal(TdbInterfaceType.LOCAL, s.SessionType);
            Assert.Equal(Dispatcher.KernelVersion, s.Version);
            LocalConnection host = new LocalConnection();
            host.Reconnect();
            // The dotted version string is split and parsed into integers and must match the parts
            // LocalConnection reports after Reconnect; for example, 1.2.3 becomes 1, 2, 3.
            Assert.Equal(Dispatcher.KernelVersion.Split('.').Select(int.Parse), host.KernelVersion);
            s.Logout();
            Assert.False(s.IsConnected);
            // After Logout, even building a database list is expected to fail with the
            // not-logged-in code.
            Assert.Equal(Dispatcher.ErrNotLoggedIn, StandIn.Code(() => new TdbDatabaseList(s)));
        }

        [Fact]
        public void ControlListAndRecordReadAsOverTcp()
        {
            TdbSession tcp = m_server.Login(StandIn.Manager, StandIn.ManagerPassword);
            TdbSession local = Local(StandIn.Manager, StandIn.ManagerPassword);
            Assert.Equal(new TdbDatabaseList(tcp).Select(o => o.Name), new TdbDatabaseList(local).Select(o => o.Name));

            TdbRecord rec = new TdbRecord(local, Journal(local), true);
            rec.RecordName = "L-1";
            // The umlauts, the en dash and the half check that text written in-process reads back
            // unchanged over TCP.
            rec.Head["TITLE"].AppendValue("Grüße aus Zürich – ½");
            rec.Commit();
            TdbRecord overTcp = Fetch(tcp, rec.RecordId), inProcess = Fetch(local, rec.RecordId);
            Assert.Equal("L-1", inProcess.RecordName);
            Assert.Equal(new[] { "Grüße aus Zürich – ½" }, overTcp.Head["TITLE"].Values);
            Assert.Equal(overTcp.Head["TITLE"].Values, inProcess.Head["TITLE"].Values);
            local.Logout();
            tcp.Logout();
        }

        [Fact]
        public void BigBlobsGoInlineWhereTheServerCannotPullThem()
        {
            TdbSession web = new TdbWebSession(StandIn.Host, m_server.HttpPort);
            web.Login(StandIn.Manager, StandIn.ManagerPassword);
            // About 2.1 million bytes from a fixed seed of 3, the same array for both sessions.
            byte[] big = new byte[2100000];
            new Random(3).NextBytes(big);
            foreach (TdbSession s in new[] { Local(StandIn.Manager, StandIn.ManagerPassword), web })
            {
                TdbDatabaseDesign forms = new TdbDatabaseDesign(s);
                forms.Get("BOOKFORMS");
                TdbRecord rec = new TdbRecord(s, forms, true);
                ((TdbStringField)rec.Head["FORM"]).Blob = big;
                rec.Commit();
                TdbRecord back = new TdbRecord(s, forms, false);
                back.RecordId = rec.RecordId;
                back.Get();
                // The blob must come back byte for byte through both the local and the web
                // session.
                Assert.True(big.SequenceEqual(((TdbStringField)back.Head["FORM"]).Blob));
                // Each session is logged out inside the loop, including the local one, which has
                // no variable outside it.
                s.Logout();
            }
        }

        [Fact]
        public void WrongPasswordThrowsTheServersCode()
        {
            Assert.Equal(Dispatcher.ErrBadLogin, StandIn.Code(() => Local(StandIn.Manager, "wrong")));
        }
    }
}
