/*
 * Drives connection pools over TCP and over HTTP against the shared StandIn server. The tests
 * check how many sessions a pool lends, when it logs them in or out, and how it recovers from
 * broken connections and failed logins. Logout on a pooled session returns it to the pool, and
 * Close logs out what the pool holds and anything returned later. Several tests change Limit,
 * MinIdle, IdleTimeout or PurgeInterval after the pool is built, then poll Size while the change
 * takes effect. The last test redirects file descriptor 1 through libc to capture what the console
 * logger writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

using TelraNo.Trip.Obsaria.Data;
using TelraNo.Trip.Obsaria.Logging;
using TelraNo.Trip.Obsaria.Pool;
using Xunit;
using XpiServer;

namespace TelraNo.Trip.Obsaria.Tests
{
    public class PoolTests : IClassFixture<StandIn>
    {
        private readonly StandIn m_server;

        public PoolTests(StandIn server)
        {
            m_server = server;
        }

        /// <summary>
        /// The last argument is the stepping, the number of sessions added when the pool grows.
        /// With 2, the first Acquire logs the reserving of 2 sessions.
        /// </summary>
        private TdbConnectionPool Pool(bool web, int stepping)
        {
            TdbConnectionPool pool = web
                ? new TdbWebConnectionPool(StandIn.Host, m_server.HttpPort, StandIn.User, StandIn.UserPassword, TdbLanguage.English, stepping)
                : new TdbTripNetConnectionPool(StandIn.Host, m_server.TcpPort, StandIn.User, StandIn.UserPassword, TdbLanguage.English, stepping);
            return pool;
        }

        [Theory, InlineData(false), InlineData(true)]
        public void PoolLendsLoggedInSessionsUpToItsLimit(bool web)
        {
            // A stepping of 0 is refused when the pool is built.
            Assert.Equal(TdbError.INVALID_ARGUMENT, StandIn.Code(() => Pool(web, 0)));
            TdbConnectionPool pool = Pool(web, 5);
            pool.Limit = 2;
            // Reserve(1) with Limit 2 adds one session, so the first Acquire lends it and Size
            // stays 1.
            pool.Reserve(1);
            TdbPooledSession first = pool.Acquire();
            Assert.Equal(1, pool.Size);
            Assert.Equal(StandIn.User, first.Username);
            first.Logout();
            // Back in the pool still logged in, and lent again.
            Assert.Same(first, pool.Acquire());
            // CreateTokenPair needs a logged-in session, so it shows that the re-lent session is
            // still connected.
            first.CreateTokenPair();
            // The stepping of 5 is trimmed to the one session the limit leaves.
            TdbPooledSession second = pool.Acquire();
            Assert.Equal(2, pool.Size);
            // With both sessions of the limit lent, Acquire without a timeout and Reserve fail
            // with UNSUPPORTED, and Acquire(50) gives null after waiting.
            Assert.Equal(TdbError.UNSUPPORTED, StandIn.Code(() => pool.Acquire()));
            Assert.Equal(TdbError.UNSUPPORTED, StandIn.Code(() => pool.Reserve(1)));
            Assert.Null(pool.Acquire(50));
            // A thread returns second after 100 ms; the Acquire with no time limit waits for it
            // and lends the same object again.
            new Thread(() => { Thread.Sleep(100); second.Logout(); }).Start();
            Assert.Same(second, pool.Acquire(TdbConnectionPool.INFINITE_TIMEOUT));

            second.Logout();
            pool.Close();
            // Close logs out the session already back in the pool, so second fails.
            Assert.Equal(Dispatcher.ErrNotLoggedIn, StandIn.Code(() => second.CreateTokenPair()));
            // A session given back after Close is logged out.
            first.Logout();
            Assert.Equal(Dispatcher.ErrNotLoggedIn, StandIn.Code(() => first.CreateTokenPair()));
            Assert.Equal(0, pool.Size);
            Assert.Equal(TdbError.UNSUPPORTED, StandIn.Code(() => pool.Acquire()));
        }

        [Theory, InlineData(false), InlineData(true)]
        public void InitializerRunsOnceAfterEachNewLogin(bool web)
        {
            TdbConnectionPool pool = Pool(web, 2);
            List<string> seen = new List<string>();
            // The initializer records each session it sees. With stepping 2, two rounds of two
            // acquires log in only twice, so it runs twice, not four times.
            pool.PoolInitializer = s => seen.Add(s.Username);
            for (int round = 0; round < 2; round++)
            {
                TdbPooledSession a = pool.Acquire(), b = pool.Acquire();
                a.Logout();
                b.Logout();
            }
            pool.Close();
            Assert.Equal(new[] { StandIn.User, StandIn.User }, seen);
        }

        [Fact]
        public void PurgeLogsOutIdleSessionsDownToMinIdle()
        {
            TdbConnectionPool pool = Pool(false, 3);
            TdbPooledSession[] sessions = { pool.Acquire(), pool.Acquire(), pool.Acquire() };
            foreach (TdbPooledSession s in sessions) s.Logout();
            pool.MinIdle = 1;
            // With MinIdle 1, the purge may log out two of the three idle sessions once they have
            // been idle past IdleTimeout.
            pool.IdleTimeout = 2;
            pool.PurgeInterval = 1;
            // The first purge runs at once and finds no session idle long enough.
            Assert.Equal(3, pool.Size);
            // Polls up to 100 times, 100 ms apart, until Size falls to 1.
            for (int i = 0; i < 100 && pool.Size > 1; i++) Thread.Sleep(100);
            Assert.Equal(1, pool.Size);
            // Exactly one of the three session objects is still connected.
            Assert.Single(sessions.Where(s => s.IsConnected));
            pool.Close();
        }

        [Fact]
        public void IsolatedSessionLosesItsSearchSetsOnReturn()
        {
            TdbConnectionPool pool = Pool(false, 1);
            TdbPooledSession session = pool.Acquire();
            TdbSearch search = new TdbSearch(session);
            // These searches make a search set after the pool's checkpoint on Acquire.
            search.Execute("BASE BOOKS");
            search.Execute("FIND search");
            int id = search.LastSearchSet.SearchId;
            session.Logout();
            Assert.Same(session, pool.Acquire());
            // The rollback on release dropped the set made after the checkpoint on acquire.
            Assert.Equal(Dispatcher.ErrNotFound, StandIn.Code(() => new TdbSearch(session).Execute("{_DEL} {_SXX}=" + id)));
            pool.Close();
        }

        [Fact]
        public void BrokenConnectionIsReplacedOnAcquire()
        {
            TdbConnectionPool pool = Pool(false, 1);
            TdbPooledSession first = pool.Acquire();
            first.Logout();
            // Dropping the server's connections breaks the idle session, so the next Acquire lends
            // a new object and Size stays 1.
            m_server.Server.DropConnections();
            TdbPooledSession next = pool.Acquire();
            Assert.NotSame(first, next);
            Assert.Equal(1, pool.Size);
            next.CreateTokenPair();
            pool.Close();
        }

        [Fact]
        public void SessionWhoseLoginFailsLeavesThePool()
        {
            TdbConnectionPool pool = new TdbTripNetConnectionPool(StandIn.Host, m_server.TcpPort, StandIn.User, "wrong", TdbLanguage.English, 1);
            pool.Limit = 2;
            // Three failed tries, more than Limit 2, each give the bad-login code and leave no
            // session counted in Size.
            for (int i = 0; i < 3; i++) Assert.Equal(Dispatcher.ErrBadLogin, StandIn.Code(() => pool.Acquire()));
            Assert.Equal(0, pool.Size);
            // Nothing listens on the port: the session and its replacements all fail.
            TcpListener gone = new TcpListener(IPAddress.Loopback, 0);
            gone.Start();
            gone.Stop();
            pool = new TdbTripNetConnectionPool(StandIn.Host, ((IPEndPoint)gone.LocalEndpoint).Port, StandIn.User, StandIn.UserPassword, TdbLanguage.English, 1);
            pool.RestoreDelay = 0;
            // A failure to connect is expected to give a code below zero.
            Assert.True(StandIn.Code(() => pool.Acquire()) < 0);
            Assert.Equal(0, pool.Size);
        }

        [Fact]
        public void EightThreadsShareOnePool()
        {
            TdbConnectionPool pool = Pool(false, 1);
            pool.Limit = 4;
            pool.IsolateSessions = false;
            // Holds the first exception from any thread; every loop stops once it is set.
            Exception failure = null;
            Thread[] threads = Enumerable.Range(0, 8).Select(_ => new Thread(() =>
            {
                // Each thread acquires with a timeout of 10000 and returns the session at once, up
                // to 20000 times.
                try { for (int i = 0; i < 20000 && failure == null; i++) pool.Acquire(10000).Logout(); }
                catch (Exception ex) { failure = ex; }
            })).ToArray();
            foreach (Thread t in threads) t.Start();
            // Each thread must end within 60 seconds.
            Assert.All(threads, t => Assert.True(t.Join(60000)));
            Assert.Null(failure);
            // No session was lost: the pool kept to its limit (it grows only as far as the threads
            // overlapped), and the four of the limit are all lent again at once.
            Assert.InRange(pool.Size, 1, 4);
            // Acquire(0) succeeding four times shows that all sessions up to the limit can be lent
            // at once.
            for (int i = 0; i < 4; i++) Assert.NotNull(pool.Acquire(0));
            pool.Close();
        }

        [Fact]
        public void PoolLogLinesReachFileStreamAndConsole()
        {
            string path = Path.GetTempFileName();
            MemoryStream memory = new MemoryStream();
            TdbConnectionPool pool = Pool(false, 2);
            // The log target is switched between steps so each checked line comes from one logger.
            // The file gets the reserve on the first Acquire, the stream gets the return on
            // Logout, and the console gets the explicit Reserve.
            pool.ActivityLog = new TdbFileLogger(path, false);
            TdbPooledSession first = pool.Acquire();
            pool.Acquire();
            pool.ActivityLog = new TdbStreamLogger(memory, Encoding.UTF8, false, false);
            first.Logout();
            string console = StandardOutput(() =>
            {
                pool.ActivityLog = new TdbConsoleLogger(false);
                pool.Reserve(1);
            });
            pool.Close();
            // The first Acquire grows the empty pool by its stepping of 2. Later, Reserve(1) takes
            // Size from 2 to 3.
            Assert.Contains("CONNECTION POOL: Reserve - requested 2 sessions to be added, reserving 2\n", Read(path));
            Assert.Contains("CONNECTION POOL: ReturnToPool; Available=1, InUse=1, Size=2\n", Encoding.UTF8.GetString(memory.ToArray()));
            Assert.Contains("CONNECTION POOL: Reserve; Available=2, InUse=1, Size=3\n", console);
        }

        private static string Read(string path)
        {
            // FileShare.ReadWrite lets the file be read while a logger may still hold it open; the
            // file is deleted after reading.
            using (StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                string text = reader.ReadToEnd();
                File.Delete(path);
                return text;
            }
        }

        [DllImport("libc")] private static extern int dup(int fd);
        [DllImport("libc")] private static extern int dup2(int fd, int target);

        // What the action writes to the process's standard output (file descriptor 1).
        private static string StandardOutput(Action action)
        {
            string path = Path.GetTempFileName();
            using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
            {
                // Saves the current standard output, points descriptor 1 at the temporary file,
                // and restores the saved descriptor in finally even if the action throws.
                int saved = dup(1);
                dup2((int)file.SafeFileHandle.DangerousGetHandle(), 1);
                try { action(); }
                finally { dup2(saved, 1); }
            }
            // Read only after the FileStream is closed.
            return Read(path);
        }
    }
}
