// Stand-in for the text-database server (not the real product): database and thesaurus designs
// (BASE_REQ), index and load jobs (TASK_REQ) and the restriction check (SYSTEM_REQ CHK_REST).
//
// Loading: TFORM names a text file of records. Each line is FIELD=value; a field given again in
// the same record adds a value (paragraph or subfield); a blank line ends a record. Names must be
// fields of the database, and INTEGER, NUMBER, DATE (yyyy-mm-dd or yyyymmdd) and TIME (hh:mm or
// hh:mm:ss) values must read as such, else nothing of the file is loaded.
//
// Restrictions (CHK_REST, field RESTRICTION): a pattern is a regular expression, a file reference
// lists file types ("pdf,txt"), both only for TEXT, PHRASE and STRING fields; otherwise a comma list
// of values or ranges lo..hi that read as values of the field type.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace XpiServer
{
    public partial class Dispatcher
    {
        public const int ErrBadDesign = 1401, ErrBadLoad = 1402;

        // Records compressed per INIT or CONT step.
        public const int CompressStep = 2;

        partial void RegisterDesign()
        {
            m_features.Add(10); // GraphDatabases: GENERAL GRAPH is kept
            m_features.Add(18); // ConnectorDatabases: GENERAL CONNECTOR is kept
            Register("BASE_REQ", Base);
            Register("TASK_REQ", Task);
            m_systemOps["CHK_REST"] = (session, req, res) =>
            {
                int type;
                int.TryParse(req.GetAttribute("TYPE"), out type);
                Refuse(RestrictionProblem(type, req.GetAttribute("RESTRICTION"), Flag(req, "PATTERN"), Flag(req, "FILEREF")));
            };
        }

        private void Base(ServerSession session, XmlElement req, XmlElement res)
        {
            string name = req.GetAttribute("NAME");
            Database db;
            switch (Op(req))
            {
                case "GET":
                    WriteDesign(session, Store.Database(name), res, Flag(req, "FILES"), Flag(req, "STATUS"), true);
                    break;
                case "EXPORT":
                    WriteDesign(session, Store.Database(name), res, Flag(req, "FILES"), false, Flag(req, "OWNER"));
                    break;
                case "STATUS":
                    WriteStatus(Store.Database(name), res);
                    break;
                case "PUT":
                case "IMPORT":
                    PutDesign(session, req, res);
                    break;
                case "UPDFIELDGRP":
                    db = Owned(session, Target(req));
                    Database work = Scratch(db, db.Name, db.Owner);
                    Apply(work, req);
                    Refuse(GroupProblems(work));
                    db.CopyDesignFrom(work);
                    AddObject(res, db);
                    break;
                case "VALFIELD":
                    db = Target(req);
                    work = Scratch(db, db.Name, db.Owner);
                    foreach (XmlElement field in Elements(req["FIELDS"]))
                    {
                        CheckName(Database.Child(field, "NAME"), "field");
                        Refuse(FieldProblem(work, work.PutField(field, Store.Xml)));
                    }
                    break;
                case "DELFIELD":
                    db = Owned(session, Target(req));
                    FieldDef def = db.Fields.Find(f => f.Number.ToString(CultureInfo.InvariantCulture) == req.GetAttribute("NR"));
                    if (def == null) throw new XpiError(ErrNotFound, "No field " + req.GetAttribute("NR") + " in " + db.Name);
                    Refuse(FieldUse(db, def.Name));
                    db.Fields.Remove(def);
                    AddObject(res, db);
                    break;
                case "DELFIELDGRP":
                    db = Owned(session, Target(req));
                    if (db.FieldGroups.RemoveAll(g => g.Number.ToString(CultureInfo.InvariantCulture) == req.GetAttribute("NR")) == 0)
                        throw new XpiError(ErrNotFound, "No field group " + req.GetAttribute("NR") + " in " + db.Name);
                    AddObject(res, db);
                    break;
                case "DELETE":
                    db = Owned(session, Target(req));
                    Store.Databases.Remove(db.Name);
                    foreach (Compression c in new List<Compression>(Store.Compressions.Values))
                        if (Same(c.Database, db.Name)) Store.Compressions.Remove(c.Handle);
                    break;
                case "RENAME":
                    Rename(session, Owned(session, Store.Database(name)), req.GetAttribute("NEWNAME"), res);
                    break;
                case "COPY":
                case "CLONE":
                    db = Target(req);
                    Database copy = Create(session, req.GetAttribute("NEWNAME"), db);
                    if (Op(req) == "CLONE") copy.CopyRecordsFrom(db);
                    Store.Databases[copy.Name] = copy;
                    AddObject(res, copy);
                    break;
                case "NEWMGR":
                    ChangeManager(session, name, req.GetAttribute("FROM"), req.GetAttribute("TO"));
                    break;
                case "VALFORKEY":
                    db = Owned(session, Store.Database(name));
                    ForeignKey key = new ForeignKey
                    {
                        Key = req.GetAttribute("KEY"), LinkDb = req.GetAttribute("LINKDB"), LinkField = req.GetAttribute("LINKFLD"),
                        OnDelete = req.GetAttribute("DELETE"), OnUpdate = req.GetAttribute("UPDATE"),
                    };
                    Refuse(KeyProblem(db, key));
                    db.ForeignKeys.RemoveAll(k => Same(k.Key, key.Key));
                    db.ForeignKeys.Add(key);
                    break;
                case "DELFORKEY":
                    db = Owned(session, Store.Database(name));
                    if (db.ForeignKeys.RemoveAll(k => Same(k.Key, req.GetAttribute("KEY"))) == 0)
                        throw new XpiError(ErrNotFound, "No foreign key " + req.GetAttribute("KEY") + " in " + db.Name);
                    break;
                case "CLRFORKEYS":
                    Owned(session, Store.Database(name)).ForeignKeys.Clear();
                    break;
                case "DIAGNOSE":
                    Diagnose(Owned(session, Store.Database(name)), req.GetAttribute("PHASE"), res);
                    break;
                case "COMPRESS":
                    Compress(session, Owned(session, Store.Database(name)), req, res);
                    break;
                default:
                    throw new XpiError(ErrBadOperation, "Unsupported BASE_REQ operation " + Op(req));
            }
        }

        // ---- reading ----

        private void WriteDesign(ServerSession session, Database db, XmlElement res, bool files, bool status, bool owner)
        {
            XmlDocument doc = res.OwnerDocument;
            XmlElement general = (XmlElement)doc.ImportNode(db.GeneralElement(Store.Xml), true);
            Database.SetChild(general, "COMMENT", db.Comment);
            if (!files)
                foreach (string file in new[] { "BAF", "BIF", "VIF", "LOG" })
                    if (general[file] != null) general.RemoveChild(general[file]);
            res.AppendChild(general);
            XmlElement rules = Add(res, "INTEGRITY_RULES");
            foreach (ForeignKey k in db.ForeignKeys)
                AddRule(rules, "OUTGOING", k.Key, k.LinkDb, k.LinkField, k);
            foreach (Database other in Store.Databases.Values)
                foreach (ForeignKey k in other.ForeignKeys)
                    if (Same(k.LinkDb, db.Name)) AddRule(rules, "INCOMING", k.LinkField, other.Name, k.Key, k);
            if (db.Indexing != null) res.AppendChild(doc.ImportNode(db.Indexing, true));
            XmlElement fields = Add(res, "FIELDS");
            foreach (FieldDef f in db.Fields) fields.AppendChild(doc.ImportNode(f.Xml, true));
            XmlElement groups = Add(res, "FIELD_GROUPS");
            foreach (FieldGroupDef g in db.FieldGroups) groups.AppendChild(doc.ImportNode(g.Xml, true));
            if (status) WriteStatus(db, res);
            if (owner) Add(res, "OWNER", db.Owner).SetAttribute("VALUE", TF(Same(db.Owner, session.User.Name)));
        }

        private static void AddRule(XmlElement rules, string type, string key, string linkdb, string linkfld, ForeignKey k)
        {
            XmlElement rule = Add(rules, "RULE");
            rule.SetAttribute("TYPE", type);
            rule.SetAttribute("KEY", key);
            rule.SetAttribute("LINKDB", linkdb);
            rule.SetAttribute("LINKFLD", linkfld);
            rule.SetAttribute("DELETE", k.OnDelete);
            rule.SetAttribute("UPDATE", k.OnUpdate);
        }

        private static void WriteStatus(Database db, XmlElement res)
        {
            Add(res, "COUNT", db.LiveRecords().Count.ToString(CultureInfo.InvariantCulture));
            Add(res, "LAST_UPDATE", db.LastUpdate);
            Add(res, "LAST_INDEX", db.LastIndex);
            XmlElement defrag = Add(res, "DEFRAG");
            defrag.SetAttribute("BAF", TF(db.BafFragmented));
            defrag.SetAttribute("BIF", TF(db.BifFragmented));
            defrag.SetAttribute("VIF", TF(db.VifFragmented));
        }

        private static void AddObject(XmlElement res, Database db)
        {
            XmlElement ob = Add(res, "OBJECT");
            ob.SetAttribute("TYPE", db.Kind.ToString());
            ob.SetAttribute("NAME", db.Name);
            ob.SetAttribute("OWNER", db.Owner);
            ob.SetAttribute("COMMENT", db.Comment);
        }

        // ---- changing ----

        // PUT on an unknown name creates the database; IMPORT does too, and replaces the whole
        // design of an existing one when UPDATE=T. Changes are made on a scratch copy first, so a
        // refused request changes nothing.
        private void PutDesign(ServerSession session, XmlElement req, XmlElement res)
        {
            string name = req.GetAttribute("NAME");
            bool import = Op(req) == "IMPORT";
            Database db;
            Database work;
            if (!Store.Databases.TryGetValue(name, out db))
            {
                work = Create(session, name, null);
                work.Kind = import ? 'D' : KindOf(req);
            }
            else
            {
                if (import && !Flag(req, "UPDATE")) throw new XpiError(ErrExists, "Database " + db.Name + " exists");
                if (!import && db.Kind != KindOf(req)) throw new XpiError(ErrExists, db.Name + " is of another kind");
                Owned(session, db);
                work = Scratch(import ? new Database { Name = db.Name, Kind = db.Kind, ExtendedType = db.ExtendedType } : db, db.Name, db.Owner);
            }
            Apply(work, req);
            AddGraphFields(work);
            Refuse(DesignProblems(work));
            if (db == null) Store.Databases[name] = db = work;
            else db.CopyDesignFrom(work);
            AddObject(res, db);
        }

        private Database Create(ServerSession session, string name, Database design)
        {
            if (!session.User.FileManager && !session.User.SystemManager)
                throw new XpiError(ErrNoRights, "Only file managers create databases");
            CheckName(name, "database");
            if (Store.Databases.ContainsKey(name)) throw new XpiError(ErrExists, "Database " + name + " exists");
            return design == null ? new Database { Name = name, Owner = session.User.Name } : Scratch(design, name, session.User.Name);
        }

        private static Database Scratch(Database db, string name, string owner)
        {
            Database work = new Database { Name = name, Owner = owner };
            work.CopyDesignFrom(db);
            foreach (ForeignKey k in work.ForeignKeys)
                if (Same(k.LinkDb, db.Name)) k.LinkDb = name;
            return work;
        }

        // The parts of a PUT, IMPORT or UPDFIELDGRP: GENERAL properties are merged, INDEXING
        // replaced, outgoing INTEGRITY_RULES added or replaced by KEY (DELFORKEY and CLRFORKEYS
        // remove them), fields and field groups added or replaced by NR.
        private void Apply(Database work, XmlElement req)
        {
            foreach (XmlElement part in Elements(req))
            {
                switch (part.Name)
                {
                    case "GENERAL":
                        XmlElement general = work.GeneralElement(Store.Xml);
                        foreach (XmlElement property in Elements(part))
                        {
                            XmlNode old = general[property.Name];
                            XmlNode value = Store.Xml.ImportNode(property, true);
                            if (old != null) general.ReplaceChild(value, old);
                            else general.AppendChild(value);
                        }
                        if (part["COMMENT"] != null) work.Comment = part["COMMENT"].InnerText;
                        break;
                    case "INDEXING":
                        work.Indexing = (XmlElement)Store.Xml.ImportNode(part, true);
                        break;
                    case "INTEGRITY_RULES":
                        foreach (XmlElement rule in Elements(part))
                            if (rule.GetAttribute("TYPE") != "INCOMING")
                            {
                                work.ForeignKeys.RemoveAll(k => Same(k.Key, rule.GetAttribute("KEY")));
                                work.ForeignKeys.Add(new ForeignKey
                                {
                                    Key = rule.GetAttribute("KEY"), LinkDb = rule.GetAttribute("LINKDB"), LinkField = rule.GetAttribute("LINKFLD"),
                                    OnDelete = rule.GetAttribute("DELETE"), OnUpdate = rule.GetAttribute("UPDATE"),
                                });
                            }
                        break;
                    case "FIELDS":
                        foreach (XmlElement field in Elements(part))
                        {
                            CheckName(Database.Child(field, "NAME"), "field");
                            work.PutField(field, Store.Xml);
                        }
                        break;
                    case "FIELD_GROUPS":
                        foreach (XmlElement group in Elements(part)) work.PutFieldGroup(group, Store.Xml);
                        break;
                }
            }
        }

        private void Rename(ServerSession session, Database db, string newname, XmlElement res)
        {
            CheckName(newname, "database");
            if (!Same(newname, db.Name) && Store.Databases.ContainsKey(newname))
                throw new XpiError(ErrExists, "Database " + newname + " exists");
            foreach (Database other in Store.Databases.Values)
                foreach (ForeignKey k in other.ForeignKeys)
                    if (Same(k.LinkDb, db.Name)) k.LinkDb = newname;
            foreach (Compression c in Store.Compressions.Values)
                if (Same(c.Database, db.Name)) c.Database = newname;
            Store.Databases.Remove(db.Name);
            db.Name = newname;
            Store.Databases[newname] = db;
            AddObject(res, db);
        }

        // NAME "*" hands over every database (of FROM, when given); only a system manager may do
        // that for others.
        private void ChangeManager(ServerSession session, string name, string from, string to)
        {
            User user;
            if (!Store.Users.TryGetValue(to, out user)) throw new XpiError(ErrNotFound, "No such user: " + to);
            if (name == "*" && !session.User.SystemManager && !Same(from, session.User.Name))
                throw new XpiError(ErrNoRights, "Only a system manager hands over the databases of others");
            List<Database> targets = new List<Database>();
            if (name == "*") targets.AddRange(Store.Databases.Values);
            else targets.Add(Store.Database(name));
            foreach (Database db in targets)
            {
                if (from.Length > 0 && !Same(db.Owner, from))
                {
                    if (name == "*") continue;
                    throw new XpiError(ErrNotFound, db.Name + " is not managed by " + from);
                }
                Owned(session, db).Owner = user.Name;
            }
        }

        // ---- checks ----

        private static void Refuse(string problem)
        {
            if (problem != null) throw new XpiError(ErrBadDesign, problem);
        }

        private static void Refuse(List<string> problems)
        {
            if (problems.Count > 0) Refuse(problems[0]);
        }

        private static Database Owned(ServerSession session, Database db)
        {
            if (!Same(db.Owner, session.User.Name) && !session.User.SystemManager)
                throw new XpiError(ErrNoRights, db.Name + " is managed by " + db.Owner);
            return db;
        }

        // The database an op with a design TYPE (BASE or THES) names.
        private Database Target(XmlElement req)
        {
            Database db = Store.Database(req.GetAttribute("NAME"));
            if (db.Kind != KindOf(req)) throw new XpiError(ErrNotFound, "No such " + req.GetAttribute("TYPE") + ": " + db.Name);
            return db;
        }

        private static char KindOf(XmlElement req)
        {
            return req.GetAttribute("TYPE") == "THES" ? 'T' : 'D';
        }

        private static void CheckName(string name, string what)
        {
            if (name == null || !Regex.IsMatch(name, "^[A-Za-z][A-Za-z0-9_-]*$"))
                throw new XpiError(ErrBadDesign, "Invalid " + what + " name '" + name + "'");
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private List<string> DesignProblems(Database db)
        {
            List<string> problems = new List<string>();
            int modes = 0;
            foreach (string mode in new[] { "XML", "GRAPH", "CONNECTOR" })
                if (db.Property(mode) == "T") modes++;
            if (modes > 1) problems.Add("Only one of XML, GRAPH and CONNECTOR may be set");
            foreach (string property in new[] { "RID", "PID", "RECNR" })
            {
                string field = db.Property(property);
                if (field.Length > 0 && db.Field(field) == null) problems.Add(property + " names no field of " + db.Name + ": " + field);
                else if (property == "RECNR" && field.Length > 0 && db.Field(field).Type != 9)
                    problems.Add("The record number field " + field + " must be an integer field");
            }
            foreach (FieldDef f in db.Fields)
            {
                string problem = FieldProblem(db, f);
                if (problem != null) problems.Add(problem);
            }
            problems.AddRange(GroupProblems(db));
            foreach (ForeignKey k in db.ForeignKeys)
            {
                string problem = KeyProblem(db, k);
                if (problem != null) problems.Add(problem);
            }
            return problems;
        }

        private static string FieldProblem(Database db, FieldDef f)
        {
            string problem = RestrictionProblem(f.Type, Database.Child(f.Xml, "RESTRICTION"),
                Database.Child(f.Xml, "PATTERN") == "T", Database.Child(f.Xml, "FILEREF") == "T");
            if (problem != null) return "Field " + f.Name + ": " + problem;
            if (Database.Child(f.Xml, "RECNR") == "T" && f.Type != 9) return "Field " + f.Name + ": a record number field must be an integer field";
            return null;
        }

        private static List<string> GroupProblems(Database db)
        {
            List<string> problems = new List<string>();
            foreach (FieldGroupDef g in db.FieldGroups)
                foreach (XmlElement member in g.Xml.SelectNodes("FIELD"))
                    if (db.Field(member.InnerText.Trim()) == null)
                        problems.Add("Field group " + g.Name + " names no field of " + db.Name + ": " + member.InnerText);
            return problems;
        }

        private string KeyProblem(Database db, ForeignKey k)
        {
            FieldDef key = db.Field(k.Key);
            if (key == null) return "Foreign key " + k.Key + " is no field of " + db.Name;
            Database link;
            if (Same(k.LinkDb, db.Name)) link = db;
            else if (!Store.Databases.TryGetValue(k.LinkDb, out link)) return "Foreign key " + k.Key + " refers to a missing database " + k.LinkDb;
            FieldDef target = link.Field(k.LinkField);
            if (target == null) return "Foreign key " + k.Key + " refers to a missing field " + k.LinkDb + "." + k.LinkField;
            if (target.Type != key.Type) return "Foreign key " + k.Key + " and " + k.LinkDb + "." + k.LinkField + " differ in type";
            foreach (string action in new[] { k.OnDelete, k.OnUpdate })
                if (Array.IndexOf(new[] { "RESTRICT", "CASCADE", "NO_ACTION", "SET_NULL", "SET_DEFAULT" }, action) < 0)
                    return "Foreign key " + k.Key + ": unknown action '" + action + "'";
            return null;
        }

        // Why a field can't go, or null.
        private string FieldUse(Database db, string field)
        {
            foreach (FieldGroupDef g in db.FieldGroups)
                foreach (XmlElement member in g.Xml.SelectNodes("FIELD"))
                    if (Same(member.InnerText.Trim(), field)) return field + " is a member of field group " + g.Name;
            foreach (string property in new[] { "RID", "PID", "RECNR" })
                if (Same(db.Property(property), field)) return field + " is the " + property + " field of " + db.Name;
            foreach (Database other in Store.Databases.Values)
                foreach (ForeignKey k in other.ForeignKeys)
                    if ((other == db && Same(k.Key, field)) || (Same(k.LinkDb, db.Name) && Same(k.LinkField, field)))
                        return field + " takes part in foreign key " + other.Name + "." + k.Key;
            return null;
        }

        private static string RestrictionProblem(int type, string rest, bool pattern, bool fileref)
        {
            if (Array.IndexOf(new[] { 1, 3, 9, 10, 11, 12, 14 }, type) < 0) return "Unknown field type " + type;
            if (pattern && fileref) return "A restriction is a pattern or a file reference, not both";
            if (rest.Length == 0) return null;
            if (pattern || fileref)
            {
                if (type != 1 && type != 3 && type != 14) return "Patterns and file references need a text, phrase or string field";
                if (fileref)
                {
                    foreach (string ext in rest.Split(','))
                        if (!Regex.IsMatch(ext.Trim(), "^[A-Za-z0-9]+$")) return "Invalid file type '" + ext + "'";
                    return null;
                }
                try { new Regex(rest); }
                catch (ArgumentException e) { return "Invalid pattern: " + e.Message; }
                return null;
            }
            foreach (string item in rest.Split(','))
            {
                string[] range = item.Split("..");
                IComparable lo = Value(type, range[0].Trim()), hi = range.Length == 2 ? Value(type, range[1].Trim()) : lo;
                if (range.Length > 2 || lo == null || hi == null) return "'" + item.Trim() + "' is no value or range of the field type";
                if (lo.CompareTo(hi) > 0) return "Empty range '" + item.Trim() + "'";
            }
            return null;
        }

        // A value of a field type, comparable with others of that type; null if it isn't one.
        private static IComparable Value(int type, string text)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            switch (type)
            {
                case 9:
                    long l;
                    return long.TryParse(text, NumberStyles.Integer, inv, out l) ? (IComparable)(double)l : null;
                case 10:
                    double d;
                    return double.TryParse(text, NumberStyles.Float, inv, out d) ? (IComparable)d : null;
                case 11:
                    DateTime date;
                    return DateTime.TryParseExact(text, new[] { "yyyy-MM-dd", "yyyyMMdd" }, inv, DateTimeStyles.None, out date) ? (IComparable)date : null;
                case 12:
                    DateTime time;
                    return DateTime.TryParseExact(text, new[] { "HH:mm", "HH:mm:ss" }, inv, DateTimeStyles.None, out time) ? (IComparable)time.TimeOfDay : null;
                default:
                    return text.Length > 0 ? text : null;
            }
        }

        // ---- diagnose and compress ----

        // Phase 1 checks the design, 2 the records against it, 3 the index; 0 runs all three.
        private void Diagnose(Database db, string phase, XmlElement res)
        {
            int only;
            if (!int.TryParse(phase, out only) || only < 0 || only > 3) throw new XpiError(ErrBadOperation, "No diagnose phase " + phase);
            int errors = 0;
            for (int p = 1; p <= 3; p++)
            {
                if (only != 0 && only != p) continue;
                List<string> found = p == 1 ? DesignProblems(db) : p == 2 ? RecordProblems(db) : new List<string>();
                if (p == 3 && db.IndexedCount < db.LiveRecords().Count) found.Add((db.LiveRecords().Count - db.IndexedCount) + " records are not indexed");
                XmlElement ph = Add(res, "PHASE");
                ph.SetAttribute("ID", p.ToString(CultureInfo.InvariantCulture));
                foreach (string error in found) Add(ph, "ERROR", error);
                errors += found.Count;
            }
            Add(res, "SUMMARY").SetAttribute("ERRORS", errors.ToString(CultureInfo.InvariantCulture));
        }

        private static List<string> RecordProblems(Database db)
        {
            List<string> problems = new List<string>();
            foreach (StoredRecord r in db.LiveRecords())
                foreach (StoredPart part in r.Parts)
                    foreach (StoredField values in part.Fields)
                    {
                        FieldDef f = db.Field(values.Name);
                        if (f == null) problems.Add("Record " + r.Id + ": " + values.Name + " is no field of " + db.Name);
                        else if (f.Type >= 9 && f.Type <= 12 && values.Values.Exists(v => Value(f.Type, v.Trim()) == null))
                            problems.Add("Record " + r.Id + ": " + f.Name + " holds a value that is not of its type");
                    }
            return problems;
        }

        // ALL compresses at once; INIT starts a compression that CONT steps advance by
        // CompressStep records and END finishes. A NEW name other than NAME puts the compressed
        // database there and leaves the old one as it is.
        private void Compress(ServerSession session, Database db, XmlElement req, XmlElement res)
        {
            string type = req.GetAttribute("TYPE");
            Compression c;
            if (type == "ALL" || type == "INIT")
            {
                string target = req.GetAttribute("NEW");
                if (!Same(target, db.Name)) Create(session, target, null); // only checks the new name can be made
                foreach (Compression running in Store.Compressions.Values)
                    if (Same(running.Database, db.Name)) throw new XpiError(ErrBadOperation, db.Name + " is being compressed");
                c = new Compression
                {
                    Handle = "C" + (++Store.LastCompression), Database = db.Name, NewName = target,
                    Keep = Flag(req, "KEEP"), Max = db.LiveRecords().Count,
                };
                c.Done = type == "ALL" ? c.Max : Math.Min(c.Max, CompressStep);
                XmlElement handle = Add(res, "HANDLE");
                handle.SetAttribute("ID", c.Handle);
                handle.SetAttribute("MAX", c.Max.ToString(CultureInfo.InvariantCulture));
                // Renumbered records lose their index entries.
                handle.SetAttribute("VALUE", TF(db.IndexedCount < db.LiveRecords().Count || (!c.Keep && db.IndexedCount > 0)));
                Store.Compressions[c.Handle] = c;
            }
            else
            {
                if (!Store.Compressions.TryGetValue(req.GetAttribute("HANDLE"), out c) || !Same(c.Database, db.Name))
                    throw new XpiError(ErrNotFound, "No compression " + req.GetAttribute("HANDLE") + " of " + db.Name);
                if (type == "END")
                {
                    if (c.Done < c.Max) throw new XpiError(ErrBadOperation, "The compression of " + db.Name + " is not done");
                    Finish(session, c, db);
                    return;
                }
                if (type != "CONT") throw new XpiError(ErrBadOperation, "No compression step " + type);
                c.Done = Math.Min(c.Max, c.Done + CompressStep);
            }
            XmlElement cont = Add(res, "CONT");
            cont.SetAttribute("VALUE", TF(c.Done < c.Max));
            cont.SetAttribute("MAX", c.Max.ToString(CultureInfo.InvariantCulture));
            cont.SetAttribute("ID", c.Done.ToString(CultureInfo.InvariantCulture));
            if (type == "ALL") Finish(session, c, db);
        }

        private void Finish(ServerSession session, Compression c, Database db)
        {
            Store.Compressions.Remove(c.Handle);
            Database target = db;
            if (!Same(c.NewName, db.Name))
            {
                target = Create(session, c.NewName, db);
                target.CopyRecordsFrom(db);
                Store.Databases[target.Name] = target;
            }
            target.BafFragmented = target.BifFragmented = target.VifFragmented = false;
            if (!c.Keep) target.Records.ForEach(r => r.Indexed = false);
        }

        // ---- index and load ----

        private void Task(ServerSession session, XmlElement req, XmlElement res)
        {
            Database db = Owned(session, Store.Database(req.GetAttribute("NAME")));
            bool reindex = Flag(req, "REINDEX");
            switch (Op(req))
            {
                case "INDEX":
                    Index(db, reindex);
                    break;
                case "LOAD":
                    Load(db, req.GetAttribute("TFORM"), Store);
                    break;
                case "LOADIX":
                    Load(db, req.GetAttribute("TFORM"), Store);
                    Index(db, reindex);
                    break;
                default:
                    throw new XpiError(ErrBadOperation, "Unsupported TASK_REQ operation " + Op(req));
            }
            // The stand-in runs every job at once; a batch job gets its number and is reported
            // finished to its user.
            if (Flag(req, "JOB_ID"))
            {
                int job = ++Store.LastJobId;
                Add(res, "JOB_ID").SetAttribute("VALUE", job.ToString(CultureInfo.InvariantCulture));
                FinishTask(session.User, job, Op(req) + " of " + db.Name + " done: " + db.IndexedCount + " of " +
                    db.LiveRecords().Count + " records indexed", req.GetAttribute("TFORM"));
            }
        }

        private static void Index(Database db, bool reindex)
        {
            if (reindex) db.BifFragmented = db.VifFragmented = false;
            else if (db.IndexedCount == db.LiveRecords().Count) return;
            else if (db.IndexedCount > 0) db.BifFragmented = db.VifFragmented = true;
            db.Records.ForEach(r => r.Indexed = true);
            db.LastIndex = Now();
        }

        private static void Load(Database db, string path, Store store)
        {
            string[] lines;
            try { lines = File.ReadAllLines(path); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                throw new XpiError(ErrNotFound, "Cannot read the load file '" + path + "'");
            }
            List<StoredRecord> records = new List<StoredRecord>();
            StoredRecord record = null;
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].Trim().Length == 0)
                {
                    record = null;
                    continue;
                }
                int eq = lines[i].IndexOf('=');
                FieldDef f = eq > 0 ? db.Field(lines[i].Substring(0, eq).Trim()) : null;
                if (f == null) throw new XpiError(ErrBadLoad, "Line " + (i + 1) + ": no FIELD=value of " + db.Name);
                string value = lines[i].Substring(eq + 1);
                if (f.Type >= 9 && f.Type <= 12 && Value(f.Type, value.Trim()) == null)
                    throw new XpiError(ErrBadLoad, "Line " + (i + 1) + ": '" + value + "' is no value of " + f.Name);
                if (record == null) records.Add(record = new StoredRecord { Indexed = false });
                StoredField values = record.Head.Field(f.Name);
                if (values == null) record.Head.Fields.Add(values = new StoredField { Name = f.Name, Type = f.Type });
                values.Values.Add(value);
            }
            foreach (StoredRecord r in records) db.AddRecord(r, store);
            if (records.Count > 0) db.LastUpdate = Now();
        }

        private static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        private static IEnumerable<XmlElement> Elements(XmlElement parent)
        {
            if (parent == null) yield break;
            foreach (XmlNode child in parent.ChildNodes)
                if (child is XmlElement) yield return (XmlElement)child;
        }
    }
}
