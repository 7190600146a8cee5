// Stand-in for the text-database server (not the real product): what the store keeps of a
// database design beyond its fields (properties, indexing rules, field groups, foreign keys),
// the records loaded into a database and the compressions under way.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace XpiServer
{
    // A field group: its number, name and its FIELD_GROUP element (with NR filled in).
    public class FieldGroupDef
    {
        public int Number;
        public string Name;
        public XmlElement Xml;
    }

    // An outgoing foreign key: field Key of this database refers to field LinkField of LinkDb.
    // The actions are the names the client sends (RESTRICT, CASCADE, ...).
    public class ForeignKey
    {
        public string Key, LinkDb, LinkField, OnDelete, OnUpdate;

        public ForeignKey Copy()
        {
            return (ForeignKey)MemberwiseClone();
        }
    }

    // A compression started with INIT (or ALL): Done of Max records are compressed so far.
    public class Compression
    {
        public string Handle, Database, NewName;
        public bool Keep;
        public int Max, Done;
    }

    public partial class Database
    {
        // The GENERAL element (properties as <X>text</X>), made with default file names on first
        // use, and the INDEXING element as last put (null: none).
        public XmlElement General, Indexing;
        public readonly List<FieldGroupDef> FieldGroups = new List<FieldGroupDef>();
        public readonly List<ForeignKey> ForeignKeys = new List<ForeignKey>();

        // How many of the live records are indexed.
        public int IndexedCount
        {
            get { return LiveRecords().FindAll(r => r.Indexed).Count; }
        }
        public string LastUpdate = "", LastIndex = "";
        // Files that need compressing: the BAF once records were removed from it, BIF and VIF
        // once records were indexed onto an existing index (a reindex rebuilds them compact).
        public bool BafFragmented, BifFragmented, VifFragmented;

        public XmlElement GeneralElement(XmlDocument doc)
        {
            if (General == null)
            {
                General = doc.CreateElement("GENERAL");
                string file = Name.ToLowerInvariant();
                Dispatcher.Add(General, "BAF", file + ".baf");
                Dispatcher.Add(General, "BIF", file + ".bif");
                Dispatcher.Add(General, "VIF", file + ".vif");
                Dispatcher.Add(General, "COMMENT", Comment);
            }
            return General;
        }

        public string Property(string name)
        {
            return General == null ? "" : Child(General, name);
        }

        public FieldGroupDef FieldGroup(string name)
        {
            return FieldGroups.Find(g => string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        // Adds or replaces a field group by its NR, like PutField does for fields.
        public FieldGroupDef PutFieldGroup(XmlElement group, XmlDocument owner)
        {
            XmlElement xml = (XmlElement)owner.ImportNode(group, true);
            string name = Child(xml, "NAME");
            if (name.Length == 0) throw new XpiError(Dispatcher.ErrBadDesign, "A field group needs a name");
            string type = Child(xml, "TYPE");
            if (type != "" && type != "STRUCTURAL" && type != "TUPLE")
                throw new XpiError(Dispatcher.ErrBadDesign, "Unknown field group type " + type);
            int number = Child(xml, "NR").Length > 0 ? int.Parse(Child(xml, "NR"), CultureInfo.InvariantCulture) : 0;
            FieldGroupDef same = FieldGroup(name);
            if (same != null && same.Number != number)
                throw new XpiError(Dispatcher.ErrExists, "Field group " + name + " exists in " + Name);
            FieldGroupDef def = number > 0 ? FieldGroups.Find(g => g.Number == number) : null;
            if (def == null)
            {
                int max = 0;
                foreach (FieldGroupDef g in FieldGroups) max = Math.Max(max, g.Number);
                def = new FieldGroupDef { Number = number > 0 ? number : max + 1 };
                FieldGroups.Add(def);
                FieldGroups.Sort((a, b) => a.Number.CompareTo(b.Number));
            }
            def.Name = name;
            SetChild(xml, "NR", def.Number.ToString(CultureInfo.InvariantCulture));
            def.Xml = xml;
            return def;
        }

        // Takes over the design of src (not its name, owner or records).
        public void CopyDesignFrom(Database src)
        {
            Kind = src.Kind;
            Comment = src.Comment;
            ExtendedType = src.ExtendedType;
            General = src.General == null ? null : (XmlElement)src.General.CloneNode(true);
            Indexing = src.Indexing == null ? null : (XmlElement)src.Indexing.CloneNode(true);
            Fields.Clear();
            foreach (FieldDef f in src.Fields)
                Fields.Add(new FieldDef { Number = f.Number, Name = f.Name, Type = f.Type, Xml = (XmlElement)f.Xml.CloneNode(true) });
            FieldGroups.Clear();
            foreach (FieldGroupDef g in src.FieldGroups)
                FieldGroups.Add(new FieldGroupDef { Number = g.Number, Name = g.Name, Xml = (XmlElement)g.Xml.CloneNode(true) });
            ForeignKeys.Clear();
            foreach (ForeignKey k in src.ForeignKeys) ForeignKeys.Add(k.Copy());
        }

        // Takes over the records of src with their index and fragmentation state.
        public void CopyRecordsFrom(Database src)
        {
            Records.Clear();
            foreach (StoredRecord record in src.Records)
            {
                StoredRecord copy = new StoredRecord { Id = record.Id, Stamp = record.Stamp, Deleted = record.Deleted, Indexed = record.Indexed };
                copy.Parts.Clear();
                foreach (StoredPart part in record.Parts)
                {
                    StoredPart p = new StoredPart { Number = part.Number };
                    foreach (StoredField f in part.Fields)
                    {
                        StoredField field = new StoredField { Name = f.Name, Type = f.Type };
                        field.Values.AddRange(f.Values);
                        p.Fields.Add(field);
                    }
                    copy.Parts.Add(p);
                }
                Records.Add(copy);
            }
            LastRecordId = src.LastRecordId;
            LastUpdate = src.LastUpdate;
            LastIndex = src.LastIndex;
            BafFragmented = src.BafFragmented;
            BifFragmented = src.BifFragmented;
            VifFragmented = src.VifFragmented;
        }
    }

    public partial class Store
    {
        // The last job number TASK_REQ handed out and the last compression handle number.
        public int LastJobId, LastCompression;
        public readonly Dictionary<string, Compression> Compressions = new Dictionary<string, Compression>();
    }
}
