// Stand-in for the text-database server (not the real product): the in-memory store, filled
// from the seed file at start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace XpiServer
{
    public class User
    {
        public string Name, Password, Queue;
        public bool UserManager, FileManager, SystemManager;
    }

    // A field of a database: its number, name, type number and its FIELD element as the client
    // last sent it (with NR and TYPE filled in).
    public class FieldDef
    {
        public int Number;
        public string Name;
        public int Type;
        public XmlElement Xml;
    }

    // A database or thesaurus. The areas add what they keep of it in files of their own.
    public partial class Database
    {
        public string Name, Owner, Comment = "";
        public char Kind = 'D'; // 'D' database, 'T' thesaurus (TdbControlObjectType letters)
        public string ExtendedType = "USER";
        public readonly List<FieldDef> Fields = new List<FieldDef>();

        public FieldDef Field(string name)
        {
            return Fields.Find(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        // Field types by STYPE text, as TdbFieldType numbers; an empty type is a phrase field.
        public static int TypeNumber(string stype)
        {
            switch (stype.ToUpperInvariant())
            {
                case "TEXT": return 1;
                case "": case "PHRASE": return 3;
                case "INTEGER": return 9;
                case "NUMBER": return 10;
                case "DATE": return 11;
                case "TIME": return 12;
                case "STRING": return 14;
                default: throw new XpiError(Dispatcher.ErrBadOperation, "Unknown field type " + stype);
            }
        }

        // Adds or replaces a field by its NR; NR 0 (or none) makes a new field with the next
        // free number. A copy of the element is kept.
        public FieldDef PutField(XmlElement field, XmlDocument owner)
        {
            XmlElement xml = (XmlElement)owner.ImportNode(field, true);
            XmlElement nameElem = xml["NAME"];
            string name = nameElem == null ? "" : nameElem.InnerText.Trim();
            if (name.Length == 0) throw new XpiError(Dispatcher.ErrBadOperation, "A field needs a name");
            int number = Child(xml, "NR").Length > 0 ? int.Parse(Child(xml, "NR"), CultureInfo.InvariantCulture) : 0;
            int type = TypeNumber(Child(xml, "STYPE"));
            FieldDef same = Field(name);
            if (same != null && same.Number != number)
                throw new XpiError(Dispatcher.ErrExists, "Field " + name + " exists in " + Name);
            FieldDef def = number > 0 ? Fields.Find(f => f.Number == number) : null;
            if (def == null)
            {
                def = new FieldDef { Number = number > 0 ? number : NextFieldNumber() };
                Fields.Add(def);
                Fields.Sort((a, b) => a.Number.CompareTo(b.Number));
            }
            def.Name = name;
            def.Type = type;
            SetChild(xml, "NR", def.Number.ToString(CultureInfo.InvariantCulture));
            SetChild(xml, "TYPE", type.ToString(CultureInfo.InvariantCulture));
            def.Xml = xml;
            return def;
        }

        private int NextFieldNumber()
        {
            int max = 0;
            foreach (FieldDef f in Fields) max = Math.Max(max, f.Number);
            return max + 1;
        }

        public static string Child(XmlElement e, string name)
        {
            XmlElement child = e[name];
            return child == null ? "" : child.InnerText.Trim();
        }

        public static void SetChild(XmlElement e, string name, string value)
        {
            XmlElement child = e[name];
            if (child == null) child = Dispatcher.Add(e, name);
            child.InnerText = value;
        }
    }

    public partial class Store
    {
        // Owns the FIELD elements the store keeps.
        public readonly XmlDocument Xml = new XmlDocument();
        public readonly Dictionary<string, User> Users = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, Database> Databases = new Dictionary<string, Database>(StringComparer.OrdinalIgnoreCase);

        // Refresh token -> user name; access token -> user name.
        public readonly Dictionary<string, string> RefreshTokens = new Dictionary<string, string>();
        public readonly Dictionary<string, string> AccessTokens = new Dictionary<string, string>();

        public Store(string seedPath)
        {
            XmlDocument seed = new XmlDocument();
            seed.Load(seedPath);
            foreach (XmlElement e in seed.DocumentElement.SelectNodes("USER"))
            {
                User user = new User
                {
                    Name = e.GetAttribute("NAME"),
                    Password = e.GetAttribute("PASSWORD"),
                    Queue = e.GetAttribute("QUEUE"),
                    UserManager = Dispatcher.Flag(e, "UM"),
                    FileManager = Dispatcher.Flag(e, "FM"),
                    SystemManager = Dispatcher.Flag(e, "SM"),
                };
                Users[user.Name] = user;
            }
            foreach (XmlElement e in seed.DocumentElement.SelectNodes("BASE"))
            {
                Database db = new Database
                {
                    Name = e.GetAttribute("NAME"),
                    Owner = e.GetAttribute("OWNER"),
                    Comment = e.GetAttribute("COMMENT"),
                    Kind = e.GetAttribute("TYPE") == "T" ? 'T' : 'D',
                };
                if (e.HasAttribute("EXTYPE")) db.ExtendedType = e.GetAttribute("EXTYPE");
                foreach (XmlElement field in e.SelectNodes("FIELD")) db.PutField(field, Xml);
                Databases[db.Name] = db;
            }
            LoadControlSeed(seed.DocumentElement);
            LoadClusterSeed(seed.DocumentElement);
            LoadSearchSeed(seed.DocumentElement);
        }

        public Database Database(string name)
        {
            Database db;
            if (name == null || !Databases.TryGetValue(name, out db))
                throw new XpiError(Dispatcher.ErrNotFound, "No such database: " + name);
            return db;
        }

        // The areas read their own parts of the seed.
        partial void LoadControlSeed(XmlElement seed);
        partial void LoadClusterSeed(XmlElement seed);
        partial void LoadSearchSeed(XmlElement seed);
    }
}
