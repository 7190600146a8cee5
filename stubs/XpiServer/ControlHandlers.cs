// Stand-in for the text-database server (not the real product): the control-object lists
// (databases, fields, users, groups, procedures, access rights, forms). Each item is an OBJECT
// element with TYPE (the type letter), NAME, OWNER, COMMENT and, for forms and fields, BASE.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace XpiServer
{
    public partial class Dispatcher
    {
        partial void RegisterControl()
        {
            Register("BASE_LIST_REQ", BaseList);
            Register("FIELD_LIST_REQ", FieldList);
            Register("USER_LIST_REQ", UserList);
            Register("GROUP_LIST_REQ", GroupList);
            Register("PROC_LIST_REQ", ProcedureList);
            Register("BASE_ACCESS_LIST_REQ", BaseAccessList);
            Register("USER_ACCESS_LIST_REQ", (session, req, res) =>
                AccessibleTo(UserAccessHolders(req.GetAttribute("NAME"), Flag(req, "ALL")), res));
            Register("GROUP_ACCESS_LIST_REQ", (session, req, res) =>
            {
                if (!Store.IsGroup(req.GetAttribute("NAME")))
                    throw new XpiError(ErrNotFound, "No such group: " + req.GetAttribute("NAME"));
                AccessibleTo(new List<string> { req.GetAttribute("NAME") }, res);
            });
            Register("FORM_LIST_REQ", FormList);
        }

        internal static XmlElement AddObject(XmlElement res, char type, string name, string owner, string comment)
        {
            XmlElement ob = Add(res, "OBJECT");
            ob.SetAttribute("TYPE", type.ToString());
            ob.SetAttribute("NAME", name);
            if (owner != null) ob.SetAttribute("OWNER", owner);
            if (comment != null) ob.SetAttribute("COMMENT", comment);
            return ob;
        }

        private static IEnumerable<T> ByName<T>(IEnumerable<T> items, Func<T, string> name)
        {
            return items.OrderBy(name, StringComparer.OrdinalIgnoreCase);
        }

        // Databases, thesauri and clusters the user may see, by extended TYPE and NAME; NO_BAF
        // leaves out entry-form data, NO_COUNTS the record counts.
        private void BaseList(ServerSession session, XmlElement req, XmlElement res)
        {
            string type = req.GetAttribute("TYPE"), name = req.GetAttribute("NAME");
            if (type.Length > 0 && type != "USER" && type != "DEMO" && type != "SYSTEM" && type != "CLASSES")
                throw new XpiError(ErrBadOperation, "Unknown database type " + type);
            Func<string, string, string, bool> listed = (n, owner, extype) =>
                (type.Length == 0 || type == extype) && (name.Length == 0 || string.Equals(name, n, StringComparison.OrdinalIgnoreCase))
                && Store.MaySee(session.User, n, owner);
            foreach (Database db in ByName(Store.Databases.Values, d => d.Name))
            {
                if (!listed(db.Name, db.Owner, db.ExtendedType) || (db.Baf && Flag(req, "NO_BAF"))) continue;
                XmlElement ob = AddObject(res, db.Kind, db.Name, db.Owner, db.Comment);
                ob.SetAttribute("EXTYPE", db.ExtendedType);
                if (!Flag(req, "NO_COUNTS")) ob.SetAttribute("COUNT", db.CountForList().ToString(CultureInfo.InvariantCulture));
            }
            foreach (Cluster c in ByName(Store.Clusters.Values, c => c.Name))
                if (listed(c.Name, c.Owner, c.ExtendedType))
                    AddObject(res, 'C', c.Name, c.Owner, c.Comment).SetAttribute("EXTYPE", c.ExtendedType);
        }

        // The fields of a database, or of a cluster's members (HEADONLY: the first member only),
        // of the TYPE VALUEs asked for (none: all).
        private void FieldList(ServerSession session, XmlElement req, XmlElement res)
        {
            string name = req.GetAttribute("NAME");
            List<Database> from = new List<Database>();
            Database db;
            string owner;
            if (Store.Databases.TryGetValue(name, out db))
            {
                from.Add(db);
                owner = db.Owner;
            }
            else
            {
                Cluster cluster = Store.FindCluster(name);
                if (cluster == null) throw new XpiError(ErrNotFound, "No such database: " + name);
                foreach (string member in cluster.Members.Take(Flag(req, "HEADONLY") ? 1 : int.MaxValue))
                    from.Add(Store.Database(member));
                owner = cluster.Owner;
            }
            if (!Store.MaySee(session.User, name, owner))
                throw new XpiError(ErrNoRights, "No access to " + name);
            List<int> types = new List<int>();
            foreach (XmlElement t in req.SelectNodes("TYPE"))
                types.Add(int.Parse(t.GetAttribute("VALUE"), CultureInfo.InvariantCulture));
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (Database d in from)
                foreach (FieldDef f in d.Fields)
                    if ((types.Count == 0 || types.Contains(f.Type)) && seen.Add(f.Name))
                        AddObject(res, 'L', f.Name, null, null).SetAttribute("BASE", d.Name);
        }

        // TYPE UM/FM/ANY keeps managers of that kind. ALL lists every user; otherwise a user
        // manager gets the users it manages (those who are no user managers), others nobody;
        // SELF adds the caller.
        private void UserList(ServerSession session, XmlElement req, XmlElement res)
        {
            Func<User, bool> kind;
            switch (req.GetAttribute("TYPE"))
            {
                case "": kind = u => true; break;
                case "UM": kind = u => u.UserManager; break;
                case "FM": kind = u => u.FileManager; break;
                case "ANY": kind = u => u.UserManager || u.FileManager; break;
                default: throw new XpiError(ErrBadOperation, "Unknown user type " + req.GetAttribute("TYPE"));
            }
            User me = session.User;
            foreach (User u in ByName(Store.Users.Values, u => u.Name))
            {
                bool self = string.Equals(u.Name, me.Name, StringComparison.OrdinalIgnoreCase);
                if (kind(u) && (Flag(req, "ALL") || (self ? Flag(req, "SELF") : me.UserManager && !u.UserManager)))
                    AddObject(res, 'U', u.Name, null, null);
            }
        }

        // With NAME: the members of that group ("public": every user). Without: the groups of
        // USER (default the caller), or every group with ALL; INC_PUBLIC adds public.
        private void GroupList(ServerSession session, XmlElement req, XmlElement res)
        {
            if (req.HasAttribute("NAME"))
            {
                string name = req.GetAttribute("NAME");
                Group group;
                IEnumerable<string> members;
                if (string.Equals(name, Store.Public, StringComparison.OrdinalIgnoreCase))
                    members = Store.Users.Keys;
                else if (Store.Groups.TryGetValue(name, out group))
                    members = group.Members;
                else
                    throw new XpiError(ErrNotFound, "No such group: " + name);
                foreach (string member in ByName(members, m => m)) AddObject(res, 'U', member, null, null);
                return;
            }
            string user = req.HasAttribute("USER") ? req.GetAttribute("USER") : session.User.Name;
            if (!Store.Users.ContainsKey(user)) throw new XpiError(ErrNotFound, "No such user: " + user);
            List<string> mine = Store.GroupsOf(user);
            foreach (Group g in ByName(Store.Groups.Values, g => g.Name))
                if (Flag(req, "ALL") || mine.Contains(g.Name)) AddObject(res, 'G', g.Name, g.Owner, g.Comment);
            if (Flag(req, "INC_PUBLIC")) AddObject(res, 'G', Store.Public, null, null);
        }

        // The procedures of OWNER, a user or a group (default the caller).
        private void ProcedureList(ServerSession session, XmlElement req, XmlElement res)
        {
            string owner = req.HasAttribute("OWNER") ? req.GetAttribute("OWNER") : session.User.Name;
            if (!Store.Users.ContainsKey(owner) && !Store.IsGroup(owner))
                throw new XpiError(ErrNotFound, "No such user or group: " + owner);
            foreach (Procedure p in ByName(Store.Procedures, p => p.Name))
                if (string.Equals(p.Owner, owner, StringComparison.OrdinalIgnoreCase))
                    AddObject(res, 'P', p.Name, p.Owner, p.Comment);
        }

        // The users (U) and groups (G) holding rights in database NAME.
        private void BaseAccessList(ServerSession session, XmlElement req, XmlElement res)
        {
            string name = req.GetAttribute("NAME");
            if (!Store.Databases.ContainsKey(name) && Store.FindCluster(name) == null)
                throw new XpiError(ErrNotFound, "No such database: " + name);
            foreach (AccessRight right in ByName(Store.Access, a => a.Holder))
                if (right.Any && string.Equals(right.Database, name, StringComparison.OrdinalIgnoreCase))
                    AddObject(res, Store.IsGroup(right.Holder) ? 'G' : 'U', right.Holder, null, null);
        }

        // A user; with ALL also its groups and public.
        private List<string> UserAccessHolders(string user, bool groups)
        {
            if (!Store.Users.ContainsKey(user)) throw new XpiError(ErrNotFound, "No such user: " + user);
            List<string> holders = groups ? Store.GroupsOf(user) : new List<string>();
            holders.Insert(0, user);
            return holders;
        }

        // The databases, thesauri and clusters in which any of the holders has rights.
        private void AccessibleTo(List<string> holders, XmlElement res)
        {
            Func<string, bool> holds = name => holders.Exists(h =>
            {
                AccessRight right = Store.Right(name, h);
                return right != null && right.Any;
            });
            foreach (Database db in ByName(Store.Databases.Values, d => d.Name))
                if (holds(db.Name)) AddObject(res, db.Kind, db.Name, db.Owner, db.Comment);
            foreach (Cluster c in ByName(Store.Clusters.Values, c => c.Name))
                if (holds(c.Name)) AddObject(res, 'C', c.Name, c.Owner, c.Comment);
        }

        // The forms of TYPE (REPORT, EFORM, SFORM), of database BASE if given.
        private void FormList(ServerSession session, XmlElement req, XmlElement res)
        {
            char kind = Store.FormKind(req.GetAttribute("TYPE"));
            string db = req.GetAttribute("BASE");
            if (db.Length > 0) Store.Database(db);
            foreach (Form f in ByName(Store.Forms, f => f.Name))
            {
                if (f.Kind != kind || (db.Length > 0 && !string.Equals(f.Database, db, StringComparison.OrdinalIgnoreCase))) continue;
                XmlElement ob = AddObject(res, kind, f.Name, f.Owner, f.Comment);
                if (f.Database.Length > 0) ob.SetAttribute("BASE", f.Database);
            }
        }
    }
}
