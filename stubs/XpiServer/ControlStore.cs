// Stand-in for the text-database server (not the real product): what the control lists read
// from the store: groups and their members, procedures, access rights, forms, and the clusters
// the clusters area hands in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace XpiServer
{
    public partial class Database
    {
        // A database that holds entry-form data (left out by BASE_LIST_REQ NO_BAF="T").
        public bool Baf;

        // The records area tells how many records the database holds (COUNT of BASE_LIST_RES);
        // until it does, none.
        partial void CountRecords(ref int count);

        public int CountForList()
        {
            int count = 0;
            CountRecords(ref count);
            return count;
        }
    }

    public class Group
    {
        public string Name, Owner, Comment = "";
        public readonly List<string> Members = new List<string>();
    }

    // A procedure belongs to a user or a group.
    public class Procedure
    {
        public string Name, Owner, Comment = "";
    }

    // What one holder (a user, a group, or "public" for everyone) may do in one database (or
    // cluster): Read and Write are "ALL", "NONE" or "SEL"; with "SEL" only the listed field
    // numbers. A non-empty scope is a search that limits the records. NONE for both gives no
    // access.
    public class AccessRight
    {
        public string Database, Holder;
        public string Read = "NONE", Write = "NONE";
        public readonly List<int> ReadFields = new List<int>(), WriteFields = new List<int>();
        public string ReadScope = "", WriteScope = "";

        public bool Any
        {
            get { return Read != "NONE" || Write != "NONE"; }
        }

        // Sets Read and Write from the READ and WRITE children of e (the shape ACCESS_REQ
        // carries): each holds ALL, NONE or SEL (with FIELD NR="n" children) and maybe SCOPE.
        public void Parse(XmlElement e)
        {
            if (e["READ"] != null) ParseLevel(e["READ"], out Read, ReadFields, out ReadScope);
            if (e["WRITE"] != null) ParseLevel(e["WRITE"], out Write, WriteFields, out WriteScope);
        }

        private static void ParseLevel(XmlElement level, out string rights, List<int> fields, out string scope)
        {
            rights = "NONE";
            foreach (XmlNode child in level.ChildNodes)
                if (child.Name == "ALL" || child.Name == "NONE" || child.Name == "SEL") rights = child.Name;
            fields.Clear();
            foreach (XmlElement f in level.SelectNodes("FIELD|SEL/FIELD"))
                fields.Add(int.Parse(f.GetAttribute("NR"), CultureInfo.InvariantCulture));
            XmlNode text = level.SelectSingleNode("SCOPE|SEL/SCOPE");
            scope = text == null ? "" : text.InnerText;
        }
    }

    // An output format ('F', REPORT), entry form ('E', EFORM) or search form ('S', SFORM, no
    // database). The forms area adds the content.
    public partial class Form
    {
        public char Kind;
        public string Name, Database = "", Owner, Comment = "";
    }

    public partial class Store
    {
        public const string Public = "public";

        public readonly Dictionary<string, Group> Groups = new Dictionary<string, Group>(StringComparer.OrdinalIgnoreCase);
        public readonly List<Procedure> Procedures = new List<Procedure>();
        public readonly List<AccessRight> Access = new List<AccessRight>();
        public readonly List<Form> Forms = new List<Form>();

        // A cluster by name, or null.
        public Cluster FindCluster(string name)
        {
            Cluster cluster;
            return Clusters.TryGetValue(name, out cluster) ? cluster : null;
        }

        public bool IsGroup(string name)
        {
            return string.Equals(name, Public, StringComparison.OrdinalIgnoreCase) || Groups.ContainsKey(name);
        }

        // The groups a user belongs to, public last.
        public List<string> GroupsOf(string user)
        {
            List<string> groups = new List<string>();
            foreach (Group g in Groups.Values)
                if (g.Members.Exists(m => string.Equals(m, user, StringComparison.OrdinalIgnoreCase))) groups.Add(g.Name);
            groups.Add(Public);
            return groups;
        }

        // The rights of a holder (user or group) in a database; null if it holds none.
        public AccessRight Right(string database, string holder)
        {
            return Access.Find(a => string.Equals(a.Database, database, StringComparison.OrdinalIgnoreCase)
                && string.Equals(a.Holder, holder, StringComparison.OrdinalIgnoreCase));
        }

        // The rights that reach a user in a database: its own, then its groups' and public's.
        public List<AccessRight> RightsOf(string user, string database)
        {
            List<AccessRight> rights = new List<AccessRight>();
            List<string> holders = GroupsOf(user);
            holders.Insert(0, user);
            foreach (string holder in holders)
            {
                AccessRight right = Right(database, holder);
                if (right != null && right.Any) rights.Add(right);
            }
            return rights;
        }

        // File and system managers see every database; others those they own or hold rights in.
        public bool MaySee(User user, string database, string owner)
        {
            return user.FileManager || user.SystemManager
                || string.Equals(owner, user.Name, StringComparison.OrdinalIgnoreCase)
                || RightsOf(user.Name, database).Count > 0;
        }

        partial void LoadControlSeed(XmlElement seed)
        {
            foreach (XmlElement e in seed.SelectNodes("BASE[@BAF='T']"))
                Database(e.GetAttribute("NAME")).Baf = true;
            foreach (XmlElement e in seed.SelectNodes("GROUP"))
            {
                Group group = new Group { Name = e.GetAttribute("NAME"), Owner = e.GetAttribute("OWNER"), Comment = e.GetAttribute("COMMENT") };
                foreach (XmlElement m in e.SelectNodes("MEMBER")) group.Members.Add(m.GetAttribute("NAME"));
                Groups[group.Name] = group;
            }
            foreach (XmlElement e in seed.SelectNodes("PROC"))
                Procedures.Add(new Procedure { Name = e.GetAttribute("NAME"), Owner = e.GetAttribute("OWNER"), Comment = e.GetAttribute("COMMENT") });
            foreach (XmlElement e in seed.SelectNodes("ACCESS"))
            {
                AccessRight right = new AccessRight { Database = e.GetAttribute("BASE"), Holder = e.GetAttribute("USER") };
                right.Parse(e);
                Access.Add(right);
            }
            foreach (XmlElement e in seed.SelectNodes("FORM"))
                Forms.Add(new Form
                {
                    Kind = FormKind(e.GetAttribute("TYPE")),
                    Name = e.GetAttribute("NAME"),
                    Database = e.GetAttribute("BASE"),
                    Owner = e.GetAttribute("OWNER"),
                    Comment = e.GetAttribute("COMMENT"),
                });
        }

        // The type letter of a form type name of FORM_REQ / FORM_LIST_REQ.
        public static char FormKind(string type)
        {
            switch (type)
            {
                case "REPORT": return 'F';
                case "EFORM": return 'E';
                case "SFORM": return 'S';
                default: throw new XpiError(Dispatcher.ErrBadOperation, "Unknown form type " + type);
            }
        }
    }
}
