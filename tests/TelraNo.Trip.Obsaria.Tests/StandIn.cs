/*
 * Wraps one in-process server built from seed.xml beside the test binaries. It holds the fixed
 * accounts the tests log in with and reads the code of a thrown TdbException.
 */
using System;
using System.IO;

using TelraNo.Trip.Obsaria.Session;
using Xunit;
using XpiServer;

namespace TelraNo.Trip.Obsaria.Tests
{
    /// <summary>
    /// Starts the stand-in server in-process on free loopback ports, once per test class.
    /// </summary>
    public class StandIn : IDisposable
    {
        public const string Host = "127.0.0.1";
        public const string Manager = "SYSTEM", ManagerPassword = "manager";
        public const string User = "ALICE", UserPassword = "wonderland";

        public readonly Server Server;

        public StandIn()
        {
            Server = new Server(Path.Combine(AppContext.BaseDirectory, "seed.xml"));
            // Both ports are given as zero; the ports the server actually binds are read back
            // through TcpPort and HttpPort.
            Server.Start(0, 0);
        }

        public int TcpPort { get { return Server.TcpPort; } }
        public int HttpPort { get { return Server.HttpPort; } }

        public TdbSession Login(string user, string password)
        {
            TdbSession session = new TdbTripNetSession(Host, TcpPort);
            session.Login(user, password);
            return session;
        }

        // The code of the TdbException the action throws.
        public static int Code(Action action)
        {
            // Fails the test unless the action throws a TdbException.
            return Assert.Throws<TdbException>(action).Code;
        }

        public void Dispose()
        {
            // xUnit calls this after the last test of the class, and the server is disposed with
            // it.
            Server.Dispose();
        }
    }
}
