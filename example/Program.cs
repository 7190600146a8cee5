// Example: logs in to a server (the stand-in in stubs/XpiServer will do) and prints its version.
// Usage: dotnet run --project example -- HOST PORT [USER PASSWORD]
using System;

using TelraNo.Trip.Obsaria.Session;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: Example HOST PORT [USER PASSWORD]");
            return 2;
        }
        string user = args.Length > 2 ? args[2] : "SYSTEM";
        string password = args.Length > 3 ? args[3] : "manager";

        TdbSession session = new TdbTripNetSession(args[0], int.Parse(args[1]));
        session.Login(user, password);
        Console.WriteLine("Logged in as " + session.Username + " to server version " + session.Version);
        session.Logout();
        return 0;
    }
}
