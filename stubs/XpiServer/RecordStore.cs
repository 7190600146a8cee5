// Stand-in for the text-database server (not the real product): the records each database
// holds. A record is its id, time stamp, deleted flag and parts; part 0 is the head, and every
// part holds fields with their values (paragraphs, subfield values, or one Base64 blob).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml;

namespace XpiServer
{
    public class StoredField
    {
        public string Name;
        public int Type;
        public readonly List<string> Values = new List<string>();
    }

    public class StoredPart
    {
        public int Number;
        public readonly List<StoredField> Fields = new List<StoredField>();

        public StoredField Field(string name)
        {
            return Fields.Find(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        // The first value of a field, or "".
        public string Value(FieldDef def)
        {
            StoredField f = def == null ? null : Field(def.Name);
            return f == null || f.Values.Count == 0 ? "" : f.Values[0];
        }
    }

    public class StoredRecord
    {
        public int Id;
        public string Stamp = "";
        public bool Deleted;
        // Committed records are indexed at once; loaded ones wait for an INDEX task. Only
        // indexed records are searchable.
        public bool Indexed = true;
        public readonly List<StoredPart> Parts = new List<StoredPart> { new StoredPart() };

        public StoredPart Head { get { return Parts[0]; } }
    }

    public partial class Database
    {
        public readonly List<StoredRecord> Records = new List<StoredRecord>();
        public int LastRecordId;

        // The field whose design element carries the flag (RID, PID or PART) set to T.
        public FieldDef Flagged(string flag)
        {
            return Fields.Find(f => Child(f.Xml, flag) == "T");
        }

        public bool IsPartField(FieldDef def)
        {
            return Child(def.Xml, "PART") == "T";
        }

        public string RecordName(StoredRecord r)
        {
            return r.Head.Value(Flagged("RID"));
        }

        public string PartName(StoredPart p)
        {
            return p.Value(Flagged("PID"));
        }

        public StoredRecord Record(int id)
        {
            return Records.Find(r => r.Id == id);
        }

        public List<StoredRecord> LiveRecords()
        {
            return Records.FindAll(r => !r.Deleted);
        }

        partial void CountRecords(ref int count)
        {
            count = LiveRecords().Count;
        }

        // Takes a new record in, with the next id.
        public StoredRecord AddRecord(StoredRecord r, Store store)
        {
            r.Id = ++LastRecordId;
            r.Stamp = store.NextStamp();
            Records.Add(r);
            return r;
        }

        // Replaces the values of a field with those of a request FIELD element: P paragraphs
        // (split at blank lines), SUB values, or the Base64 text of a string field. A FIELD with no
        // values clears the field.
        public void PutValues(StoredPart part, XmlElement field)
        {
            FieldDef def = Field(field.GetAttribute("NAME"));
            if (def == null)
                throw new XpiError(Dispatcher.ErrNotFound, "No field " + field.GetAttribute("NAME") + " in " + Name);
            List<string> values = new List<string>();
            if (def.Type == 14)
            {
                string text = "";
                foreach (XmlNode n in field.ChildNodes)
                    if (n.NodeType == XmlNodeType.Text || n.NodeType == XmlNodeType.CDATA) text += n.Value;
                text = text.Trim();
                if (text.Length > 0)
                {
                    try { Convert.FromBase64String(text); }
                    catch (FormatException) { throw new XpiError(Dispatcher.ErrBadValue, "Field " + def.Name + " is not Base64"); }
                    values.Add(text);
                }
            }
            else
            {
                foreach (XmlElement v in field.SelectNodes(def.Type == 1 ? "P" : "SUB"))
                {
                    if (def.Type == 1)
                    {
                        values.AddRange(Regex.Split(v.InnerText.Replace("\r\n", "\n"), "\n[ \t]*\n"));
                        continue;
                    }
                    CheckValue(def, v.InnerText);
                    values.Add(v.InnerText);
                }
            }
            part.Fields.RemoveAll(f => string.Equals(f.Name, def.Name, StringComparison.OrdinalIgnoreCase));
            if (values.Count == 0) return;
            StoredField stored = new StoredField { Name = def.Name, Type = def.Type };
            stored.Values.AddRange(values);
            part.Fields.Add(stored);
        }

        private static void CheckValue(FieldDef def, string value)
        {
            long l;
            double d;
            bool ok = value.Length == 0
                || def.Type == 9 && long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)
                || def.Type == 10 && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)
                || def.Type != 9 && def.Type != 10;
            if (!ok) throw new XpiError(Dispatcher.ErrBadValue, "Bad value '" + value + "' for field " + def.Name);
        }
    }

    public partial class Store
    {
        private long m_lastStamp;

        // Time stamps only have to differ from one change to the next.
        public string NextStamp()
        {
            m_lastStamp++;
            return DateTime.UtcNow.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + "." + m_lastStamp;
        }
    }
}
