// Stand-in for the text-database server (not the real product): FETCH_REQ, INSERT_REQ,
// UPDATE_REQ and DELETE_REQ over the records of the store's databases.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;

namespace XpiServer
{
    public partial class Dispatcher
    {
        public const int ErrBadValue = 1601, ErrStaleRecord = 1602, ErrBadQuery = 1603;

        partial void RegisterRecords()
        {
            Register("FETCH_REQ", RecordFetch);
            Register("INSERT_REQ", RecordInsert);
            Register("UPDATE_REQ", RecordUpdate);
            Register("DELETE_REQ", RecordDelete);
        }

        // Resolves RECORDS SEARCH="n" to the search set's database and records; the search
        // area serves it. Left unset, the set does not exist.
        partial void SearchSetRecords(ServerSession session, int number, ref Database db, ref QueryResult result);

        // The records a DOMAIN addresses, in order, and the counts for SUMMARY.
        private class RecordSelection
        {
            public Database Db;
            public QueryResult Query;
            public List<StoredRecord> Records;
            public int First = 1;
            public long Recs, Hits;

            public int Rank(StoredRecord r)
            {
                int hits;
                return Query != null && Query.Hits.TryGetValue(r, out hits) ? hits : 0;
            }
        }

        // A field of a fetch MODEL: fetch type 1 is "no value", SIZE limits the characters
        // delivered (a string field past SIZE bytes streams), FETCH 1 delivers the field only
        // where the query hit.
        private class FetchField
        {
            public FieldDef Def;
            public int FetchType, Size;
            public bool HitOnly;
            public XmlElement Model;
        }

        private void RecordFetch(ServerSession session, XmlElement req, XmlElement res)
        {
            RecordSelection s = SelectRecords(session, req);
            XmlElement format = req["FORMAT"];
            string type = format == null ? "RAW" : format.GetAttribute("TYPE");
            XmlElement model = req["MODEL"];
            bool types = model == null || model.GetAttribute("TYPES") != "F";
            List<FetchField> fields = null;
            XmlElement listed = model == null ? null : model["FIELDS"];
            if (listed != null)
            {
                fields = new List<FetchField>();
                foreach (XmlElement f in listed.SelectNodes("FIELD"))
                {
                    // A name may come qualified by its database.
                    string name = f.GetAttribute("NAME");
                    FieldDef def = s.Db.Field(name.Substring(name.LastIndexOf('.') + 1));
                    if (def == null) throw new XpiError(ErrNotFound, "No field " + name + " in " + s.Db.Name);
                    fields.Add(new FetchField
                    {
                        Def = def,
                        FetchType = RecordInt(f, "TYPE", 0),
                        Size = RecordInt(f, "SIZE", 0),
                        HitOnly = RecordInt(f, "FETCH", 0) == 1,
                        Model = f,
                    });
                }
            }
            for (int i = 0; i < s.Records.Count; i++)
            {
                StoredRecord r = s.Records[i];
                XmlElement rec = Add(type == "TFORM" ? res.OwnerDocument.CreateElement("SCRATCH") : res, "RECORD");
                RecordHeader(rec, s.Db, r, false);
                rec.SetAttribute("ORDINAL", (s.First + i).ToString());
                rec.SetAttribute("RANK", s.Rank(r).ToString());
                rec.SetAttribute("RAWRANK", s.Rank(r).ToString());
                if (r.Deleted)
                {
                    rec.SetAttribute("DELETED", "T");
                    continue;
                }
                HashSet<string> hitFields = null;
                if (s.Query != null) s.Query.HitFields.TryGetValue(r, out hitFields);
                foreach (StoredPart part in r.Parts)
                {
                    XmlElement parent = rec;
                    if (part != r.Head)
                    {
                        parent = Add(rec, "PART");
                        parent.SetAttribute("NR", part.Number.ToString());
                        parent.SetAttribute("NAME", s.Db.PartName(part));
                    }
                    foreach (FetchField m in (IEnumerable<FetchField>)fields ?? s.Db.Fields.Select(d => new FetchField { Def = d }))
                    {
                        StoredField f = part.Field(m.Def.Name);
                        // Without a model only the fields that hold values come; with one, the
                        // head has every field asked for that is not a part field.
                        if (f == null && (fields == null || part != r.Head || s.Db.IsPartField(m.Def))) continue;
                        if (m.HitOnly && (hitFields == null || !hitFields.Contains(m.Def.Name))) continue;
                        if (m.Def.Type == 14 && type != "ELEMENT") WriteStringField(parent, s.Db, r, part, m, f, types, req);
                        else WriteRecordField(parent, m, f == null ? new List<string>() : f.Values, types, type == "ELEMENT");
                    }
                }
                if (type == "TFORM") WriteTform(res, rec);
            }
            RecordSummary(res, s.Recs, s.Hits);
        }

        private void RecordInsert(ServerSession session, XmlElement req, XmlElement res)
        {
            XmlElement target = req["TARGET"];
            Database db = Store.Database(target == null ? null : target.GetAttribute("BASE"));
            List<StoredRecord> added = new List<StoredRecord>();
            foreach (XmlElement e in req.SelectNodes("RECORD"))
            {
                StoredRecord r = new StoredRecord();
                PullFieldData(session, e);
                ApplyRecordValues(db, r, e);
                string name = db.RecordName(r);
                if (name.Length > 0 && db.LiveRecords().Concat(added).Any(o => string.Equals(db.RecordName(o), name, StringComparison.OrdinalIgnoreCase)))
                    throw new XpiError(ErrExists, "A record named " + name + " exists in " + db.Name);
                added.Add(r);
            }
            foreach (StoredRecord r in added)
                RecordHeader(Add(res, "RECORD"), db, db.AddRecord(r, Store), true);
            RecordSummary(res, added.Count, added.Count);
        }

        // Plain updates and OP="SYNC" (which brings search set hits up to date; the stand-in's
        // hits are always computed afresh) write the same way.
        private void RecordUpdate(ServerSession session, XmlElement req, XmlElement res)
        {
            if (Op(req) != "" && Op(req) != "SYNC")
                throw new XpiError(ErrBadOperation, "Unsupported UPDATE_REQ operation " + Op(req));
            XmlElement values = req["VALUES"];
            if (values == null) throw new XpiError(ErrBadOperation, "UPDATE_REQ needs VALUES");
            RecordSelection s = SelectRecords(session, req);
            CheckRecordsWritable(req, s);
            PullFieldData(session, values);
            // Tried on an empty record first, so that bad values change no record.
            ApplyRecordValues(s.Db, new StoredRecord(), values);
            foreach (StoredRecord r in s.Records)
            {
                ApplyRecordValues(s.Db, r, values);
                r.Stamp = Store.NextStamp();
                RecordHeader(Add(res, "RECORD"), s.Db, r, true);
            }
            RecordSummary(res, s.Records.Count, s.Records.Count);
        }

        private void RecordDelete(ServerSession session, XmlElement req, XmlElement res)
        {
            RecordSelection s = SelectRecords(session, req);
            CheckRecordsWritable(req, s);
            foreach (StoredRecord r in s.Records)
            {
                r.Deleted = true;
                r.Stamp = Store.NextStamp();
            }
            RecordSummary(res, s.Records.Count, s.Records.Count);
        }

        // A deleted record cannot change, and a record read before its last change (RECORDS
        // TSTAMP) cannot change either.
        private static void CheckRecordsWritable(XmlElement req, RecordSelection s)
        {
            XmlElement records = req["DOMAIN"]["RECORDS"];
            string stamp = records == null ? "" : records.GetAttribute("TSTAMP");
            foreach (StoredRecord r in s.Records)
            {
                if (r.Deleted) throw new XpiError(ErrNotFound, "Record " + r.Id + " of " + s.Db.Name + " is deleted");
                if (stamp.Length > 0 && stamp != r.Stamp)
                    throw new XpiError(ErrStaleRecord, "Record " + r.Id + " of " + s.Db.Name + " has changed since it was read");
            }
        }

        private RecordSelection SelectRecords(ServerSession session, XmlElement req)
        {
            XmlElement domain = req["DOMAIN"];
            if (domain == null) throw new XpiError(ErrBadOperation, req.Name + " needs a DOMAIN");
            XmlElement records = domain["RECORDS"], query = domain["QUERY"], sort = domain["SORT"];
            RecordSelection s = new RecordSelection();
            if (records != null && records.HasAttribute("SEARCH"))
            {
                SearchSetRecords(session, RecordInt(records, "SEARCH", 0), ref s.Db, ref s.Query);
                if (s.Query == null) throw new XpiError(ErrNotFound, "No search set " + records.GetAttribute("SEARCH"));
            }
            else
            {
                string name = records == null ? "" : records.GetAttribute("BASE");
                if (name.Length == 0) throw new XpiError(ErrBadOperation, "No database given");
                s.Db = Store.Database(name);
            }
            if (query != null)
            {
                string dialect = query.GetAttribute("DIALECT");
                if (dialect != "" && dialect != "CCL") throw new XpiError(ErrBadQuery, dialect + " queries are not served");
                QueryResult q = Query.Evaluate(s.Db, query.InnerText);
                // Within a search set the query narrows the set.
                if (s.Query != null) q.Records.RemoveAll(r => !s.Query.Hits.ContainsKey(r));
                s.Query = q;
            }

            List<StoredRecord> list = s.Query != null ? s.Query.Records.FindAll(r => !r.Deleted) : s.Db.LiveRecords();
            if (records != null && records.GetAttribute("NAME").Length > 0)
            {
                list = list.FindAll(r => string.Equals(s.Db.RecordName(r), records.GetAttribute("NAME"), StringComparison.OrdinalIgnoreCase));
            }
            else if (records != null && RecordInt(records, "ID", 0) > 0)
            {
                // A deleted record is still found by its id, to report it deleted.
                StoredRecord r = s.Db.Record(RecordInt(records, "ID", 0));
                list = new List<StoredRecord>();
                if (r != null && (r.Deleted || s.Query == null || s.Query.Hits.ContainsKey(r))) list.Add(r);
            }

            if (sort != null && sort.GetAttribute("KEY").Length > 0)
                list = SortRecords(s.Db, list, sort.GetAttribute("KEY"), RecordSortMax(domain));
            else if (sort != null && Flag(sort, "RANK"))
                list = list.OrderByDescending(r => s.Rank(r)).ToList();
            if (records != null && Flag(records, "REVERSED")) list.Reverse();

            s.Recs = list.Count;
            s.Hits = s.Query != null ? list.Sum(r => (long)s.Rank(r)) : list.Count;
            s.First = Math.Max(1, RecordInt(records, "FROM", 1));
            int to = RecordInt(records, "TO", int.MaxValue);
            s.Records = list.Skip(s.First - 1).Take(Math.Max(0, to - s.First + 1)).ToList();
            return s;
        }

        private static int RecordSortMax(XmlElement domain)
        {
            foreach (XmlElement max in domain.SelectNodes("MAX"))
                if (max.GetAttribute("TYPE") == "SORT") return RecordInt(max, "VALUE", 0);
            return 0;
        }

        // Sorts by the head values of the key fields (separated by commas, semicolons or blanks),
        // numbers as numbers; max > 0 sorts on the first max words of a value only. Ties keep
        // their order.
        private static List<StoredRecord> SortRecords(Database db, List<StoredRecord> list, string keys, int max)
        {
            IOrderedEnumerable<StoredRecord> sorted = null;
            foreach (string key in keys.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                FieldDef def = db.Field(key.Substring(key.LastIndexOf('.') + 1));
                if (def == null) throw new XpiError(ErrNotFound, "No sort field " + key + " in " + db.Name);
                Func<StoredRecord, string> value = r =>
                {
                    string[] words = r.Head.Value(def).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    return string.Join(" ", max > 0 ? words.Take(max) : words);
                };
                IComparer<string> order = def.Type == 9 || def.Type == 10
                    ? Comparer<string>.Create((a, b) => SortNumber(a).CompareTo(SortNumber(b)))
                    : (IComparer<string>)StringComparer.OrdinalIgnoreCase;
                sorted = sorted == null ? list.OrderBy(value, order) : sorted.ThenBy(value, order);
            }
            return sorted == null ? list : sorted.ToList();
        }

        private static double SortNumber(string text)
        {
            double d;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : double.MinValue;
        }

        // Writes the head FIELDs and the PARTs of a request RECORD or VALUES element into a record.
        // A PART is found by its NR, else by its name; one not found is added with the next
        // number and its name in the part name field. DELETE="T" removes the part. Then come the
        // extraction targets and NLP_INFO (FieldHandlers.cs).
        private static void ApplyRecordValues(Database db, StoredRecord r, XmlElement values)
        {
            foreach (XmlNode node in values.ChildNodes)
            {
                XmlElement e = node as XmlElement;
                if (e == null) continue;
                if (e.Name == "FIELD")
                {
                    db.PutValues(r.Head, e);
                    continue;
                }
                if (e.Name != "PART") continue;
                string name = e.GetAttribute("NAME");
                StoredPart part = r.Parts.Skip(1).FirstOrDefault(p => p.Number == RecordInt(e, "NR", -1))
                    ?? r.Parts.Skip(1).FirstOrDefault(p => name.Length > 0 && string.Equals(db.PartName(p), name, StringComparison.OrdinalIgnoreCase));
                if (Flag(e, "DELETE"))
                {
                    if (part != null) r.Parts.Remove(part);
                    continue;
                }
                if (part == null)
                {
                    part = new StoredPart { Number = r.Parts.Max(p => p.Number) + 1 };
                    r.Parts.Add(part);
                    FieldDef pid = db.Flagged("PID");
                    if (pid != null && name.Length > 0)
                    {
                        StoredField f = new StoredField { Name = pid.Name, Type = pid.Type };
                        f.Values.Add(name);
                        part.Fields.Add(f);
                    }
                }
                foreach (XmlElement f in e.SelectNodes("FIELD")) db.PutValues(part, f);
            }
            ExtractFields(db, r, values);
        }

        // RECORD attributes, and with parts the number and name of each part (replies to a
        // commit, so the client learns the numbers of new parts).
        private static void RecordHeader(XmlElement rec, Database db, StoredRecord r, bool parts)
        {
            rec.SetAttribute("BASE", db.Name);
            rec.SetAttribute("ID", r.Id.ToString());
            rec.SetAttribute("NAME", db.RecordName(r));
            rec.SetAttribute("TSTAMP", r.Stamp);
            if (!parts) return;
            foreach (StoredPart p in r.Parts.Skip(1))
            {
                XmlElement e = Add(rec, "PART");
                e.SetAttribute("NR", p.Number.ToString());
                e.SetAttribute("NAME", db.PartName(p));
            }
        }

        // A FIELD with its type and size (characters, or bytes of a blob) and its values as P, SUB
        // or BLOB; the ELEMENT format writes each value as an element named after the field.
        private static void WriteRecordField(XmlElement parent, FetchField m, List<string> values, bool types, bool elements)
        {
            FieldDef def = m.Def;
            if (elements)
            {
                foreach (string v in values) Add(parent, def.Name, v);
                return;
            }
            XmlElement field = Add(parent, "FIELD");
            field.SetAttribute("NAME", def.Name);
            if (types) field.SetAttribute("TYPE", def.Type.ToString());
            field.SetAttribute("SIZE", values.Sum(v => def.Type == 14 ? Convert.FromBase64String(v).Length : v.Length).ToString());
            if (m.FetchType == 1) return;
            int room = m.Size > 0 ? m.Size : int.MaxValue;
            XmlElement last = null;
            foreach (string v in values)
            {
                if (def.Type == 14)
                {
                    Add(field, "BLOB", v);
                    continue;
                }
                if (room <= 0)
                {
                    // Values left out: the field is partial.
                    field.SetAttribute("PARTIAL", "T");
                    last.SetAttribute("PARTIAL", "T");
                    break;
                }
                string text = v.Length > room ? v.Substring(0, room) : v;
                last = Add(field, def.Type == 1 ? "P" : "SUB", text);
                if (text.Length < v.Length) last.SetAttribute("PARTIAL", "T");
                room -= text.Length;
            }
        }

        // The TFORM format: one TFORM element per record, a line "*FIELD value" per value.
        private static void WriteTform(XmlElement res, XmlElement rec)
        {
            StringBuilder text = new StringBuilder();
            foreach (XmlElement f in rec.SelectNodes(".//FIELD"))
                foreach (XmlElement v in f.ChildNodes.OfType<XmlElement>())
                    text.Append('*').Append(f.GetAttribute("NAME")).Append(' ').Append(v.InnerText).Append('\n');
            XmlElement t = Add(res, "TFORM", text.ToString());
            t.SetAttribute("BASE", rec.GetAttribute("BASE"));
            t.SetAttribute("ID", rec.GetAttribute("ID"));
        }

        private static void RecordSummary(XmlElement res, long recs, long hits)
        {
            XmlElement summary = Add(res, "SUMMARY");
            summary.SetAttribute("RECS", recs.ToString());
            summary.SetAttribute("HITS", hits.ToString());
        }

        private static int RecordInt(XmlElement e, string name, int dflt)
        {
            int value;
            return e != null && int.TryParse(e.GetAttribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : dflt;
        }
    }
}
