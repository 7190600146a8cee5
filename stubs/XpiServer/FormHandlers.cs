// Stand-in for the text-database server (not the real product): FORM_REQ on the output formats
// and entry forms of a database and on the search forms (no database). OP=TEST applies an output
// format to records: a line naming a field prints that field's values, any other line itself.
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace XpiServer
{
    public partial class Form
    {
        public readonly List<string> Lines = new List<string>();
    }

    public partial class Dispatcher
    {
        partial void RegisterForms()
        {
            Register("FORM_REQ", FormRequest);
        }

        // The records of the session's current search set in db; the search area serves it.
        // Left unset, OP=TEST formats all records of the database.
        partial void CurrentSearchSet(ServerSession session, Database db, ref QueryResult result);

        private void FormRequest(ServerSession session, XmlElement req, XmlElement res)
        {
            char kind = Store.FormKind(req.GetAttribute("TYPE"));
            string db = kind == 'S' ? "" : Store.Database(req.GetAttribute("BASE")).Name;
            if (Op(req) == "TEST")
            {
                if (kind != 'F') throw new XpiError(ErrBadOperation, "Only output formats are tested");
                FormTest(session, Store.Database(db), req, res);
                return;
            }
            string name = req.GetAttribute("NAME");
            Form form = FindForm(kind, name, db);
            switch (Op(req))
            {
                case "CREATE":
                case "PUT":
                case "IMPORT":
                    if (form != null && (Op(req) == "CREATE" || Op(req) == "IMPORT" && !Flag(req, "UPDATE")))
                        throw new XpiError(ErrExists, "Form " + name + " exists");
                    if (form == null) form = NewForm(session, kind, name, db);
                    form.Lines.Clear();
                    foreach (XmlElement l in req.SelectNodes("L")) form.Lines.Add(l.InnerText);
                    if (req["COMMENT"] != null) form.Comment = req["COMMENT"].InnerText;
                    break;
                case "GET":
                case "EXPORT":
                    foreach (string line in Need(form, name).Lines) Add(res, "L", line);
                    Add(res, "COMMENT", form.Comment);
                    if (Op(req) == "EXPORT") Add(res, "OWNER", form.Owner);
                    return;
                case "DELETE":
                    Store.Forms.Remove(Need(form, name));
                    return;
                case "COPY":
                    XmlElement to = req["TO"];
                    string todb = kind == 'S' ? "" : Store.Database(to.GetAttribute("BASE")).Name;
                    Need(form, name);
                    if (FindForm(kind, to.GetAttribute("NAME"), todb) != null)
                        throw new XpiError(ErrExists, "Form " + to.GetAttribute("NAME") + " exists");
                    Form copy = NewForm(session, kind, to.GetAttribute("NAME"), todb);
                    copy.Lines.AddRange(form.Lines);
                    copy.Comment = form.Comment;
                    form = copy;
                    break;
                case "RENAME":
                    string newname = req.GetAttribute("NEWNAME");
                    Need(form, name);
                    if (FindForm(kind, newname, db) != null) throw new XpiError(ErrExists, "Form " + newname + " exists");
                    form.Name = newname;
                    break;
                default:
                    throw new XpiError(ErrBadOperation, "Unsupported FORM_REQ operation " + Op(req));
            }
            XmlElement ob = AddObject(res, kind, form.Name, form.Owner, form.Comment);
            if (db.Length > 0) ob.SetAttribute("BASE", form.Database);
        }

        private Form FindForm(char kind, string name, string db)
        {
            return Store.Forms.Find(f => f.Kind == kind && string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)
                && string.Equals(f.Database, db, StringComparison.OrdinalIgnoreCase));
        }

        private static Form Need(Form form, string name)
        {
            if (form == null) throw new XpiError(ErrNotFound, "No such form: " + name);
            return form;
        }

        private Form NewForm(ServerSession session, char kind, string name, string db)
        {
            if (name.Length == 0) throw new XpiError(ErrBadOperation, "A form needs a name");
            Form form = new Form { Kind = kind, Name = name, Database = db, Owner = session.User.Name };
            Store.Forms.Add(form);
            return form;
        }

        // The request's lines applied to each record in turn, as the Base64 lines of a window.
        private void FormTest(ServerSession session, Database db, XmlElement req, XmlElement res)
        {
            QueryResult current = null;
            CurrentSearchSet(session, db, ref current);
            XmlElement window = Add(res, "WINDOW");
            window.SetAttribute("TOP", "T");
            window.SetAttribute("BOTTOM", "T");
            foreach (StoredRecord r in current != null ? current.Records : db.LiveRecords())
                foreach (XmlElement l in req.SelectNodes("L"))
                {
                    FieldDef def = db.Field(l.InnerText.Trim());
                    List<string> printed = new List<string>();
                    if (def == null) printed.Add(l.InnerText);
                    else
                        foreach (StoredPart part in r.Parts)
                            if (part.Field(def.Name) != null) printed.AddRange(part.Field(def.Name).Values);
                    foreach (string text in printed)
                    {
                        // An empty line comes as an L with no text in it.
                        Add(window, "L", Convert.ToBase64String(Encoding.UTF8.GetBytes(text)));
                    }
                }
        }
    }
}
