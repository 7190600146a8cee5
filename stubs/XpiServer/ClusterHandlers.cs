// Stand-in for the text-database server (not the real product): CLUSTER_REQ, ACCESS_REQ,
// RCS_REQ, BASE_REQ BULK_GET and NEWMGR of a cluster, and the report of finished background
// tasks on the next reply of their user.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace XpiServer
{
    public partial class Dispatcher
    {
        partial void RegisterClusters()
        {
            m_features.Add(20); // BulkDatabaseDesignFetch: BASE_REQ BULK_GET is served
            Register("CLUSTER_REQ", ClusterRequest);
            Register("ACCESS_REQ", AccessRequest);
            Register("RCS_REQ", RcsRequest);
            // BASE_REQ belongs to the database designs (registered before): BULK_GET and NEWMGR
            // naming a cluster are answered here, every other operation goes on to that handler.
            Action<ServerSession, XmlElement, XmlElement> designs;
            m_handlers.TryGetValue("BASE_REQ", out designs);
            Register("BASE_REQ", (session, req, res) =>
            {
                if (Op(req) == "BULK_GET") BulkGet(session, req, res);
                else if (Op(req) == "NEWMGR" && Store.Clusters.ContainsKey(req.GetAttribute("NAME"))) ClusterNewMgr(session, req, res);
                else if (designs != null) designs(session, req, res);
                else throw new XpiError(ErrBadOperation, "Unsupported BASE_REQ operation " + Op(req));
            });
        }

        // ---- clusters ----

        private void ClusterRequest(ServerSession session, XmlElement req, XmlElement res)
        {
            string name = req.GetAttribute("NAME");
            Cluster cluster;
            List<string> members = new List<string>();
            switch (Op(req))
            {
                case "GET":
                case "EXPORT":
                    // Members are always database names, so RESOLVE changes nothing.
                    WriteCluster(session, FindCluster(name), res);
                    break;
                case "PUT":
                    // The description is the text directly under the root.
                    string comment = "";
                    foreach (XmlNode node in req.ChildNodes)
                        if (node.NodeType == XmlNodeType.Text) comment += node.Value;
                        else if (node.Name == "BASE") members.Add(((XmlElement)node).GetAttribute("NAME"));
                    WriteCluster(session, SaveCluster(session, name, members, comment, true), res);
                    break;
                case "IMPORT":
                    XmlElement list = req["MEMBERS"], text = req["COMMENT"];
                    if (list != null)
                        foreach (XmlElement member in list.SelectNodes("OBJECT")) members.Add(member.GetAttribute("NAME"));
                    cluster = SaveCluster(session, name, members, text == null ? "" : text.InnerText, Flag(req, "UPDATE"));
                    WriteCluster(session, cluster, res);
                    break;
                case "DELETE":
                    cluster = FindCluster(name);
                    CheckClusterRights(session, cluster);
                    Store.Clusters.Remove(cluster.Name);
                    break;
                case "RENAME":
                    cluster = FindCluster(name);
                    CheckClusterRights(session, cluster);
                    string newName = req.GetAttribute("NEWNAME");
                    CheckFreeClusterName(newName);
                    Store.Clusters.Remove(cluster.Name);
                    cluster.Name = newName;
                    Store.Clusters[newName] = cluster;
                    WriteClusterObject(res, cluster);
                    break;
                case "COPY":
                case "CLONE":
                    // A cluster holds no data of its own, so a deep copy is a copy as well.
                    cluster = FindCluster(name);
                    WriteClusterObject(res, SaveCluster(session, req.GetAttribute("NEWNAME"), cluster.Members, cluster.Comment, false));
                    break;
                case "GET_DESIGNS":
                    cluster = FindCluster(name);
                    if (Flag(req, "MERGE"))
                        ClusterCommonFields(cluster, res);
                    else
                    {
                        XmlElement designs = Add(res, "MEMBERS");
                        foreach (Database db in MemberDatabases(cluster))
                        {
                            XmlElement design = Add(designs, "BASE");
                            design.SetAttribute("NAME", db.Name);
                            AppendBulkDesign(design, db, session.User);
                        }
                    }
                    break;
                default:
                    throw new XpiError(ErrBadOperation, "Unsupported CLUSTER_REQ operation " + Op(req));
            }
        }

        private Cluster FindCluster(string name)
        {
            Cluster cluster;
            if (!Store.Clusters.TryGetValue(name, out cluster))
                throw new XpiError(ErrNotFound, "No such cluster: " + name);
            return cluster;
        }

        // Only the owner of a cluster or a file or system manager changes it.
        private static void CheckClusterRights(ServerSession session, Cluster cluster)
        {
            if (!SameName(cluster.Owner, session.User.Name) && !session.User.FileManager && !session.User.SystemManager)
                throw new XpiError(ErrNoRights, "Only the owner may change cluster " + cluster.Name);
        }

        // A cluster name may be neither a database's nor another cluster's.
        private void CheckFreeClusterName(string name)
        {
            if (name.Length == 0) throw new XpiError(ErrBadOperation, "A cluster needs a name");
            if (Store.Databases.ContainsKey(name) || Store.Clusters.ContainsKey(name))
                throw new XpiError(ErrExists, name + " exists");
        }

        // Creates the cluster, or replaces an existing one when replace is set. Every member
        // must be a database or thesaurus.
        private Cluster SaveCluster(ServerSession session, string name, List<string> members, string comment, bool replace)
        {
            Cluster cluster;
            if (Store.Clusters.TryGetValue(name, out cluster) && replace)
                CheckClusterRights(session, cluster);
            else
                CheckFreeClusterName(name);
            if (members.Count == 0) throw new XpiError(ErrBadOperation, "A cluster needs members");
            List<string> names = new List<string>();
            foreach (string member in members) names.Add(Store.Database(member).Name);
            if (cluster == null)
            {
                cluster = new Cluster { Name = name, Owner = session.User.Name };
                Store.Clusters[name] = cluster;
            }
            cluster.Members.Clear();
            cluster.Members.AddRange(names);
            cluster.Comment = comment;
            return cluster;
        }

        // Databases deleted since they joined the cluster are left out.
        private List<Database> MemberDatabases(Cluster cluster)
        {
            List<Database> databases = new List<Database>();
            foreach (string member in cluster.Members)
            {
                Database db;
                if (Store.Databases.TryGetValue(member, out db)) databases.Add(db);
            }
            return databases;
        }

        private static void WriteClusterObject(XmlElement res, Cluster cluster)
        {
            XmlElement ob = Add(res, "OBJECT");
            ob.SetAttribute("TYPE", "C");
            ob.SetAttribute("NAME", cluster.Name);
            ob.SetAttribute("OWNER", cluster.Owner);
            ob.SetAttribute("COMMENT", cluster.Comment);
        }

        private void WriteCluster(ServerSession session, Cluster cluster, XmlElement res)
        {
            WriteClusterObject(res, cluster);
            XmlElement members = Add(res, "MEMBERS");
            foreach (Database db in MemberDatabases(cluster))
            {
                XmlElement ob = Add(members, "OBJECT");
                ob.SetAttribute("TYPE", db.Kind.ToString());
                ob.SetAttribute("NAME", db.Name);
            }
            Add(res, "COMMENT", cluster.Comment);
            Add(res, "OWNER").SetAttribute("VALUE", TF(SameName(cluster.Owner, session.User.Name)));
        }

        // The fields found, by name and type, in every member, as the first member has them.
        private void ClusterCommonFields(Cluster cluster, XmlElement res)
        {
            List<Database> databases = MemberDatabases(cluster);
            if (databases.Count == 0) return;
            foreach (FieldDef field in databases[0].Fields)
                if (databases.TrueForAll(db => db.Field(field.Name) != null && db.Field(field.Name).Type == field.Type))
                    res.AppendChild(res.OwnerDocument.ImportNode(field.Xml, true));
        }

        // ---- database designs in bulk, new manager of a cluster's databases ----

        // BASE_REQ OP=BULK_GET: a DESIGN per database and thesaurus (only those the user owns
        // unless ALL=T) holding its comment, fields and owner.
        internal void BulkGet(ServerSession session, XmlElement req, XmlElement res)
        {
            bool all = Flag(req, "ALL");
            foreach (Database db in Store.Databases.Values)
            {
                if (!all && !SameName(db.Owner, session.User.Name)) continue;
                XmlElement design = Add(res, "DESIGN");
                design.SetAttribute("NAME", db.Name);
                AppendBulkDesign(design, db, session.User);
            }
        }

        private static void AppendBulkDesign(XmlElement parent, Database db, User user)
        {
            Add(Add(parent, "GENERAL"), "COMMENT", db.Comment);
            XmlElement fields = Add(parent, "FIELDS");
            foreach (FieldDef field in db.Fields) fields.AppendChild(parent.OwnerDocument.ImportNode(field.Xml, true));
            Add(parent, "OWNER", db.Owner).SetAttribute("VALUE", TF(SameName(db.Owner, user.Name)));
        }

        // BASE_REQ OP=NEWMGR naming a cluster: the member databases owned by FROM (all when no
        // FROM is given) pass to TO. File and system managers only.
        private void ClusterNewMgr(ServerSession session, XmlElement req, XmlElement res)
        {
            if (!session.User.FileManager && !session.User.SystemManager)
                throw new XpiError(ErrNoRights, "File manager rights are required");
            User to;
            if (!Store.Users.TryGetValue(req.GetAttribute("TO"), out to))
                throw new XpiError(ErrNotFound, "No such user: " + req.GetAttribute("TO"));
            string from = req.GetAttribute("FROM");
            foreach (Database db in MemberDatabases(FindCluster(req.GetAttribute("NAME"))))
                if (from.Length == 0 || SameName(db.Owner, from)) db.Owner = to.Name;
        }

        // ---- access rights ----

        // ACCESS_REQ: anyone reads their own rights; the database's owner and file or system
        // managers read and set anyone's. The owner holds all rights unless others were set.
        private void AccessRequest(ServerSession session, XmlElement req, XmlElement res)
        {
            Database db = Store.Database(req.GetAttribute("NAME"));
            string holder = req.GetAttribute("USER");
            if (holder.Length == 0) throw new XpiError(ErrBadOperation, "No user or group given");
            User user = session.User;
            bool manager = SameName(db.Owner, user.Name) || user.FileManager || user.SystemManager;
            AccessRight rights = Store.Right(db.Name, holder);
            switch (Op(req))
            {
                case "GET":
                    if (!manager && !SameName(holder, user.Name))
                        throw new XpiError(ErrNoRights, "No rights to read the access of " + holder);
                    if (rights == null)
                    {
                        rights = new AccessRight();
                        if (SameName(holder, db.Owner)) rights.Read = rights.Write = "ALL";
                    }
                    WriteAccessLevel(Add(res, "READ"), rights.Read, rights.ReadFields, rights.ReadScope);
                    WriteAccessLevel(Add(res, "WRITE"), rights.Write, rights.WriteFields, rights.WriteScope);
                    break;
                case "PUT":
                    if (!manager) throw new XpiError(ErrNoRights, "No rights to set access on " + db.Name);
                    AccessRight given = new AccessRight { Database = db.Name, Holder = holder };
                    given.Parse(req);
                    foreach (int number in given.ReadFields.Concat(given.WriteFields))
                        if (!db.Fields.Exists(f => f.Number == number))
                            throw new XpiError(ErrNotFound, "No field " + number + " in " + db.Name);
                    Store.Access.Remove(rights);
                    Store.Access.Add(given);
                    break;
                default:
                    throw new XpiError(ErrBadOperation, "Unsupported ACCESS_REQ operation " + Op(req));
            }
        }

        // READ or WRITE as ACCESS_REQ carries it: ALL, NONE or SEL with the FIELD numbers, and
        // the SCOPE if there is one.
        private static void WriteAccessLevel(XmlElement side, string kind, List<int> fields, string scope)
        {
            XmlElement level = Add(side, kind);
            if (kind == "SEL")
                foreach (int number in fields)
                    Add(level, "FIELD").SetAttribute("NR", number.ToString(CultureInfo.InvariantCulture));
            if (scope.Length > 0) Add(side, "SCOPE", scope);
        }

        // ---- locations ----

        private void RcsRequest(ServerSession session, XmlElement req, XmlElement res)
        {
            if (Op(req) != "PATHS") throw new XpiError(ErrBadOperation, "Unsupported RCS_REQ operation " + Op(req));
            if (!session.User.FileManager && !session.User.SystemManager)
                throw new XpiError(ErrNoRights, "File manager rights are required");
            foreach (Location location in Store.Locations)
            {
                XmlElement rcs = Add(res, "RCS");
                rcs.SetAttribute("NAME", location.Name);
                rcs.SetAttribute("VALUE", location.Path);
                rcs.SetAttribute("LEVEL", location.Level.ToString());
            }
        }

        // ---- finished background tasks ----

        // A background task of the user has finished (called by the TASK_REQ handler): it is
        // reported with the user's next reply after this one. A job id of 0 means none.
        internal void FinishTask(User user, int jobId, string message, string file)
        {
            List<FinishedTask> tasks;
            if (!Store.FinishedTasks.TryGetValue(user.Name, out tasks))
                Store.FinishedTasks[user.Name] = tasks = new List<FinishedTask>();
            tasks.Add(new FinishedTask { JobId = jobId, Message = message, File = file });
        }

        // Called after every handler that succeeded: adds a QMSG per ready task of the session's
        // user to the reply, then makes the tasks finished during this request ready.
        private void ReportFinishedTasks(ServerSession session, XmlElement res)
        {
            List<FinishedTask> tasks;
            if (session.User != null && Store.FinishedTasks.TryGetValue(session.User.Name, out tasks))
            {
                foreach (FinishedTask task in tasks.FindAll(t => t.Ready))
                {
                    XmlElement qmsg = Add(res, "QMSG");
                    if (task.JobId > 0)
                    {
                        qmsg.SetAttribute("JOB_ID", task.JobId.ToString(CultureInfo.InvariantCulture));
                        qmsg.SetAttribute("STATUS", "1");
                        qmsg.SetAttribute("SUCCESS", "T");
                    }
                    Add(qmsg, "MSG", task.Message);
                    Add(qmsg, "FILE", task.File);
                }
                tasks.RemoveAll(t => t.Ready);
            }
            foreach (List<FinishedTask> waiting in Store.FinishedTasks.Values)
                foreach (FinishedTask task in waiting) task.Ready = true;
        }

        private static bool SameName(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
