// Stand-in for the text-database server (not the real product): a console program that serves
// the client library's requests from an in-memory store, over TCP and HTTP on loopback.
using System;
using System.IO;
using System.Threading;

namespace XpiServer
{
    public static class Program
    {
        // Usage: XpiServer [--seed FILE] [--tcp PORT] [--http PORT]
        public static int Main(string[] args)
        {
            string seed = Path.Combine(AppContext.BaseDirectory, "seed.xml");
            int tcp = 7000, http = 7080;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--seed": seed = args[i + 1]; break;
                    case "--tcp": tcp = int.Parse(args[i + 1]); break;
                    case "--http": http = int.Parse(args[i + 1]); break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }
            using (Server server = new Server(seed))
            {
                server.Start(tcp, http);
                Console.WriteLine("XpiServer stand-in: TCP on 127.0.0.1:" + server.TcpPort +
                    ", HTTP on http://127.0.0.1:" + server.HttpPort + "/tripxpi/ws");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
