// Example: logs in to a server (the stand-in in stubs/XpiServer will do), prints its version,
// lists the databases, adds a book to BOOKS and searches for it, with a record set and with
// TdbSearch.
// Usage: dotnet run --project example -- HOST PORT [USER PASSWORD]
using System;

using TelraNo.Trip.Obsaria;
using TelraNo.Trip.Obsaria.Control;
using TelraNo.Trip.Obsaria.Data;
using TelraNo.Trip.Obsaria.Database;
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

        foreach (TdbControlObject db in new TdbDatabaseList(session))
            Console.WriteLine("  " + db.ObjectType + " " + db.Name + ": " + db.Comment);

        TdbDatabaseDesign books = new TdbDatabaseDesign(session);
        books.Get("BOOKS");
        TdbRecord book = new TdbRecord(session, books, true);
        ((TdbPhraseField)book.Head["TITLE"]).AppendValue("Example of a title " + DateTime.Now.Ticks);
        book.Commit();
        Console.WriteLine("Added record " + book.RecordId + " to BOOKS");

        TdbRecordSet found = new TdbRecordSet(session);
        found.Database = "BOOKS";
        found.Query = "TITLE=example*";
        found.Get();
        Console.WriteLine("Records with a title starting with 'example': " + found.QueryRecords);

        TdbSearch search = new TdbSearch(session);
        search.Execute("BASE BOOKS");
        search.Execute("FIND TITLE=example*");
        TdbSearchSet set = search.LastSearchSet;
        Console.WriteLine("Search set " + set.SearchId + " (" + set.ParsedCommand + "): " + set.RecordCount + " records, " + set.HitCount + " hits");
        if (set.RecordCount > 0)
            Console.WriteLine("First record: " + set[0].Head["TITLE"].Values[0]);
        search.Close();

        session.Logout();
        return 0;
    }
}
