using System;
using System.Net.Sockets;
using System.Threading;

using TelraNo.Trip.Obsaria.Session;
using Xunit;

namespace TelraNo.Trip.Obsaria.Tests
{
    public class SessionTests : IClassFixture<StandIn>
    {
        private readonly StandIn m_server;

        public SessionTests(StandIn server)
        {
            m_server = server;
        }

        [Fact]
        public void TripNetLoginReadsVersionAndRights()
        {
            TdbSession session = new TdbTripNetSession(StandIn.Host, m_server.TcpPort);
            session.Login(StandIn.Manager, StandIn.ManagerPassword);
            Assert.True(session.IsConnected);
            Assert.Equal("7.2.0.0", session.Version);
            Assert.Equal(StandIn.Manager, session.Username);
            // The manager account holds both manager rights; ALICE, in the next test, lacks the
            // file manager right.
            Assert.True(session.IsFileManager && session.IsSystemManager);
            Assert.Equal("SYS$BATCH", session.DefaultQueueName);
            session.Logout();
            Assert.False(session.IsConnected);
        }

        [Fact]
        public void EncryptedTripNetLogin()
        {
            TdbSession session = new TdbTripNetSession(StandIn.Host, m_server.TcpPort, null, 5, true, 30, 5);
            // A request of several AES chunks reaches the server whole.
            TdbException ex = Assert.Throws<TdbException>(() => session.Login(StandIn.User, new string('x', 20000)));
            // The oversized password fails as a bad login, and the same session can still log in
            // afterwards.
            Assert.Equal(XpiServer.Dispatcher.ErrBadLogin, ex.Code);
            session.Login(StandIn.User, StandIn.UserPassword);
            Assert.Equal(StandIn.User, session.Username);
            Assert.False(session.IsFileManager);
            Assert.True(session.SupportsFeature(TdbTripFeature.CapabilityProbe));
            session.Logout();
        }

        [Fact]
        public void WebLoginKeepsTheServerSession()
        {
            TdbSession session = new TdbWebSession(StandIn.Host, m_server.HttpPort);
            session.Login(StandIn.User, StandIn.UserPassword);
            // Later calls only succeed if the cookie carries the logged-in server session.
            Assert.True(session.SupportsFeature(TdbTripFeature.CapabilityProbe));
            Assert.False(session.IsLicensedFor(TdbProduct.TRIPview));
            session.Logout();
            // After logout the server session is gone, so creating a token pair fails with a
            // positive server code.
            TdbException ex = Assert.Throws<TdbException>(() => session.CreateTokenPair());
            Assert.True(ex.Code > 0);
        }

        [Fact]
        public void WrongPasswordCarriesTheServerCode()
        {
            TdbSession session = new TdbTripNetSession(StandIn.Host, m_server.TcpPort);
            TdbException ex = Assert.Throws<TdbException>(() => session.Login(StandIn.User, "wrong"));
            Assert.Equal(XpiServer.Dispatcher.ErrBadLogin, ex.Code);
            // A failed login leaves the session disconnected.
            Assert.False(session.IsConnected);
        }

        [Fact]
        public void DroppedConnectionEndsOnlyThatConnection()
        {
            // Opens a raw connection and closes it without sending anything. The pause gives the
            // server time to handle the close before a normal login checks that it still serves
            // others.
            using (TcpClient silent = new TcpClient(StandIn.Host, m_server.TcpPort)) { }
            Thread.Sleep(200);
            m_server.Login(StandIn.User, StandIn.UserPassword).Logout();
        }

        [Fact]
        public void TokenPairIsCreatedAndRefreshedOnce()
        {
            TdbSession session = new TdbTripNetSession(StandIn.Host, m_server.TcpPort);
            session.Login(StandIn.User, StandIn.UserPassword);
            TdbTokenPair pair = session.CreateTokenPair();
            // The access token expires in the future, and before the refresh token does.
            Assert.True(pair.AccessExpiresAt > DateTime.UtcNow && pair.RefreshExpiresAt > pair.AccessExpiresAt);
            TdbTokenPair fresh = session.RefreshTokenPair(pair);
            // A refresh yields a new access token.
            Assert.NotEqual(pair.AccessToken, fresh.AccessToken);
            // A refresh token is good for one refresh only.
            Assert.Throws<TdbException>(() => session.RefreshTokenPair(pair));
            session.Logout();
        }
    }
}
