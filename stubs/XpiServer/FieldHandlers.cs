// Stand-in for the text-database server (not the real product): string (binary) fields. Blobs
// go inline (Base64) or as streams read with STREAM_REQ; uploads come inline or are pulled from
// the client with NOTIFY GET_FIELD_DATA; HTML/MHTML renditions; on commit, text extraction
// (TARGET, EXTRACT_INFO) and NLP_INFO keywords and metadata.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace XpiServer
{
    public partial class ServerSession
    {
        // Open field input streams by id: the bytes and how far they were read.
        public readonly Dictionary<string, KeyValuePair<byte[], int>> FieldStreams = new Dictionary<string, KeyValuePair<byte[], int>>();
        public int LastFieldStream;
    }

    public partial class Dispatcher
    {
        // Blobs past this many bytes (or past the SIZE a fetch asks for) go as streams; uploads
        // are pulled in blocks of this size.
        public const int StreamThreshold = 1 << 20;

        private static readonly Dictionary<int, string[]> StopWords = new Dictionary<int, string[]>
        {
            { 9, "the and for with that this are was were from have has not but its they their into".Split(' ') },
            { 12, "der die das und oder ein eine einer ist sind mit von den dem des nicht auf für im zu".Split(' ') },
        };

        partial void RegisterFields()
        {
            m_features.Add(6); // StreamingDownload
            m_features.Add(7); // StreamingUpload, to library TCP connections only
            m_features.Add(8); // ExtractFromStored
            Register("STREAM_REQ", FieldStream);
        }

        private void FieldStream(ServerSession session, XmlElement req, XmlElement res)
        {
            string id = req.GetAttribute("ID");
            KeyValuePair<byte[], int> open;
            switch (Op(req))
            {
                case "START_FIELD_INPUT_STREAM":
                    Database db = Store.Database(req.GetAttribute("BASE"));
                    StoredRecord r = db.Record(RecordInt(req, "STREAM_RID", 0));
                    StoredPart part = r == null ? null : r.Parts.FirstOrDefault(p => p.Number == RecordInt(req, "STREAM_PART", 0));
                    if (part == null) throw new XpiError(ErrNotFound, "No record part to stream from");
                    byte[] data = Blob(part.Field(req.GetAttribute("NAME")));
                    id = "S" + ++session.LastFieldStream;
                    session.FieldStreams[id] = new KeyValuePair<byte[], int>(data, 0);
                    res.SetAttribute("ID", id);
                    res.SetAttribute("STREAM_SIZE", data.Length.ToString());
                    break;
                case "GET_FIELD_INPUT_STREAM":
                    if (!session.FieldStreams.TryGetValue(id, out open)) throw new XpiError(ErrNotFound, "No stream " + id);
                    int size = Math.Min(RecordInt(req, "BLOCK_SIZE", StreamThreshold), open.Key.Length - open.Value);
                    XmlElement block = Add(res, "BLOCK", Convert.ToBase64String(open.Key, open.Value, size));
                    bool more = open.Value + size < open.Key.Length;
                    block.SetAttribute("MORE", TF(more));
                    if (more) session.FieldStreams[id] = new KeyValuePair<byte[], int>(open.Key, open.Value + size);
                    else session.FieldStreams.Remove(id);
                    break;
                case "CLOSE_FIELD_INPUT_STREAM":
                    if (!session.FieldStreams.Remove(id)) throw new XpiError(ErrNotFound, "No stream " + id);
                    break;
                default:
                    throw new XpiError(ErrBadOperation, "Unsupported STREAM_REQ operation " + Op(req));
            }
        }

        private static byte[] Blob(StoredField f)
        {
            return f == null || f.Values.Count == 0 ? new byte[0] : Convert.FromBase64String(f.Values[0]);
        }

        // A fetched string field: a rendition when the model asks for HTML or MHTML (hits of the
        // query's words in the SOURCE_FIELD text marked), else the blob inline or as a stream.
        private static void WriteStringField(XmlElement parent, Database db, StoredRecord r, StoredPart part, FetchField m, StoredField f, bool types, XmlElement req)
        {
            byte[] data = Blob(f);
            XmlElement field = Add(parent, "FIELD");
            field.SetAttribute("NAME", m.Def.Name);
            if (types) field.SetAttribute("TYPE", "14");
            field.SetAttribute("SIZE", data.Length.ToString());
            if (m.FetchType == 1 || data.Length == 0) return;
            string type = m.Model == null ? "" : Flag(m.Model, "HTML") ? "HTML" : Flag(m.Model, "MHTML") ? "MHTML" : "";
            if (type.Length > 0)
            {
                string source = m.Model.GetAttribute("SOURCE_FIELD");
                XmlElement query = req["DOMAIN"] == null ? null : req["DOMAIN"]["QUERY"];
                List<string> hits = new List<string>();
                if (source.Length > 0 && query != null)
                {
                    string sourceText = string.Join(" ", part.Field(source) == null ? new List<string>() : part.Field(source).Values);
                    foreach (Match w in Regex.Matches(Regex.Replace(query.InnerText, @"\w+\s*=", " "), @"[\w*]+"))
                    {
                        string pattern = @"\b" + Regex.Escape(w.Value).Replace(@"\*", @"\w*") + @"\b";
                        if (!Regex.IsMatch(w.Value, "^(AND|OR|NOT)$", RegexOptions.IgnoreCase) && Regex.IsMatch(sourceText, pattern, RegexOptions.IgnoreCase))
                            hits.Add(pattern);
                    }
                }
                StringBuilder html = new StringBuilder("<html><body>");
                foreach (string p in Paragraphs(data))
                {
                    string text = WebUtility.HtmlEncode(p);
                    foreach (string pattern in hits) text = Regex.Replace(text, pattern, "<b class=\"hit\">$0</b>", RegexOptions.IgnoreCase);
                    html.Append("<p>").Append(text).Append("</p>");
                }
                html.Append("</body></html>");
                string body = type == "HTML" ? html.ToString()
                    : "MIME-Version: 1.0\r\nContent-Type: multipart/related; boundary=\"part\"\r\n\r\n--part\r\n"
                      + "Content-Type: text/html; charset=utf-8\r\n\r\n" + html + "\r\n--part--\r\n";
                XmlElement rendition = Add(field, "RENDITION");
                rendition.SetAttribute("TYPE", type);
                rendition.AppendChild(parent.OwnerDocument.CreateCDataSection(body));
                return;
            }
            XmlElement blob = Add(field, "BLOB");
            if (data.Length <= (m.Size > 0 ? m.Size : StreamThreshold))
            {
                blob.InnerText = f.Values[0];
                return;
            }
            blob.SetAttribute("STREAM", "T");
            blob.SetAttribute("BASE", db.Name);
            blob.SetAttribute("STREAM_RID", r.Id.ToString());
            blob.SetAttribute("STREAM_PART", part.Number.ToString());
        }

        // The FIELD elements of a commit's RECORD or VALUES, with the part id and name each
        // belongs to.
        private static IEnumerable<Tuple<XmlElement, XmlElement>> CommitFields(XmlElement values)
        {
            foreach (XmlElement e in values.ChildNodes.OfType<XmlElement>())
            {
                if (e.Name == "FIELD") yield return Tuple.Create(e, (XmlElement)null);
                if (e.Name == "PART")
                    foreach (XmlElement f in e.SelectNodes("FIELD")) yield return Tuple.Create(f, e);
            }
        }

        // Pulls the data of each CALLBACK field (or its EXTRACT_INFO) from the client in blocks
        // and puts it into the request as Base64, as if it had come inline.
        private static void PullFieldData(ServerSession session, XmlElement values)
        {
            foreach (Tuple<XmlElement, XmlElement> fp in CommitFields(values).ToList())
            {
                XmlElement info = fp.Item1["EXTRACT_INFO"];
                XmlElement target = info != null ? info : fp.Item1;
                if (!Flag(target, "CALLBACK")) continue;
                MemoryStream data = new MemoryStream();
                bool more = true;
                while (more)
                {
                    XmlElement answer = session.Notify("GET_FIELD_DATA", n =>
                    {
                        n.SetAttribute("NAME", fp.Item1.GetAttribute("NAME"));
                        n.SetAttribute("PART_ID", fp.Item2 == null ? "0" : RecordInt(fp.Item2, "NR", 0).ToString());
                        n.SetAttribute("PART_NAME", fp.Item2 == null ? "" : fp.Item2.GetAttribute("NAME"));
                        n.SetAttribute("BLOCK_SIZE", StreamThreshold.ToString());
                    });
                    if (answer == null) throw new XpiError(ErrBadOperation, "CALLBACK needs a TCP connection");
                    XmlElement block = answer["BLOCK"];
                    if (block == null) throw new XpiError(ErrBadValue, "No data for field " + fp.Item1.GetAttribute("NAME"));
                    byte[] bytes = Convert.FromBase64String(block.InnerText.Trim());
                    data.Write(bytes, 0, bytes.Length);
                    more = Flag(block, "MORE");
                }
                target.RemoveAttribute("CALLBACK");
                target.InnerText = Convert.ToBase64String(data.ToArray());
            }
        }

        // After the values of a commit are stored: extraction targets of string fields,
        // EXTRACT_INFO of text fields, and NLP_INFO.
        private static void ExtractFields(Database db, StoredRecord r, XmlElement values)
        {
            foreach (Tuple<XmlElement, XmlElement> fp in CommitFields(values))
            {
                XmlElement e = fp.Item1, info = e["EXTRACT_INFO"];
                StoredPart part = fp.Item2 == null ? r.Head
                    : r.Parts.Skip(1).FirstOrDefault(p => p.Number == RecordInt(fp.Item2, "NR", -1))
                      ?? r.Parts.Skip(1).FirstOrDefault(p => string.Equals(db.PartName(p), fp.Item2.GetAttribute("NAME"), StringComparison.OrdinalIgnoreCase));
                if (part == null) continue;
                if (info == null)
                {
                    if (db.Field(e.GetAttribute("NAME")).Type != 14) continue;
                    byte[] doc = Blob(part.Field(e.GetAttribute("NAME")));
                    if (doc.Length > 0) Extract(db, part, doc, e.GetAttribute("TARGET"), e.GetAttribute("PROPERTY_NAME_TARGET"), e.GetAttribute("PROPERTY_VALUE_TARGET"), "");
                    continue;
                }
                string copy = info.GetAttribute("BINARY_COPY_FIELD"), payload = info.InnerText.Trim();
                if (payload.Length > 0 && copy.Length > 0) Put(db, part, copy, new[] { payload });
                byte[] data = payload.Length > 0 ? Convert.FromBase64String(payload)
                    : Flag(info, "EXTRACT_FROM_STORED") ? Blob(part.Field(copy)) : new byte[0];
                string text = info.GetAttribute("EXTRACT_TEXT_FIELD");
                Extract(db, part, data, text.Length > 0 ? text : e.GetAttribute("NAME"), info.GetAttribute("PROPERTY_NAME_FIELD"),
                    info.GetAttribute("PROPERTY_VALUE_FIELD"), Path.GetFileName(info.GetAttribute("FILENAME")));
            }
            XmlElement nlp = values["NLP_INFO"];
            if (nlp != null) Nlp(db, r, nlp);
        }

        // The text of a document (control characters dropped) into the text field, in paragraphs
        // split at blank lines; its properties (title, words, bytes, file name) into the phrase
        // fields of names and values.
        private static void Extract(Database db, StoredPart part, byte[] doc, string textField, string nameField, string valueField, string fileName)
        {
            List<string> paragraphs = Paragraphs(doc);
            if (textField.Length > 0) Put(db, part, textField, paragraphs);
            List<string> names = new List<string> { "Title", "Words", "Bytes" };
            List<string> props = new List<string>
            {
                paragraphs.Count > 0 ? paragraphs[0].Split('\n')[0].Trim() : "",
                paragraphs.Sum(p => Regex.Matches(p, @"\w+").Count).ToString(),
                doc.Length.ToString(),
            };
            if (fileName.Length > 0)
            {
                names.Add("FileName");
                props.Add(fileName);
            }
            if (nameField.Length > 0) Put(db, part, nameField, names);
            if (valueField.Length > 0) Put(db, part, valueField, props);
        }

        private static List<string> Paragraphs(byte[] doc)
        {
            string text = Regex.Replace(Encoding.UTF8.GetString(doc).Replace("\r\n", "\n"), @"[\x00-\x08\x0B-\x1F]+", " ");
            return Regex.Split(text, "\n[ \t]*\n").Select(p => p.Trim()).Where(p => p.Length > 0).ToList();
        }

        // NLP on the INPUT fields' text of every part: the five most frequent words (three
        // letters or more, not stop words of LANG, English without) as keywords; capitalised
        // words not opening a sentence as "Name" and numbers as "Number" metadata, into the
        // CAT_MAP fields or the NAME_FIELD/VALUE_FIELD tuples.
        private static void Nlp(Database db, StoredRecord r, XmlElement nlp)
        {
            StringBuilder text = new StringBuilder();
            foreach (XmlElement input in nlp.SelectNodes("INPUT/FIELD"))
                foreach (StoredPart part in r.Parts)
                {
                    StoredField f = part.Field(input.GetAttribute("NAME"));
                    if (f != null) foreach (string v in f.Values) text.Append(v).Append("\n\n");
                }
            string[] stop;
            if (!StopWords.TryGetValue(RecordInt(nlp, "LANG", 9), out stop)) stop = new string[0];
            XmlElement keys = nlp["KEYWORD_SPEC"];
            if (keys != null)
            {
                IEnumerable<string> words = Regex.Matches(text.ToString().ToLowerInvariant(), @"\w{3,}").Select(w => w.Value).Where(w => !stop.Contains(w));
                Put(db, r.Head, keys.GetAttribute("FIELD"), words.GroupBy(w => w).OrderByDescending(g => g.Count()).Take(5).Select(g => g.Key));
            }
            XmlElement meta = nlp["METADATA_SPEC"];
            if (meta == null) return;
            List<Tuple<string, string>> found = new List<Tuple<string, string>>();
            foreach (Match w in Regex.Matches(text.ToString(), @"(?<![.!?\n]\s*|^)\b(\p{Lu}\w+)|\b(\d+)\b"))
            {
                Tuple<string, string> t = Tuple.Create(w.Groups[1].Success ? "Name" : "Number", w.Value);
                if (!found.Contains(t)) found.Add(t);
            }
            if (meta.GetAttribute("TYPE") == "FIELDS")
            {
                foreach (XmlElement map in meta.SelectNodes("CAT_MAP"))
                    Put(db, r.Head, map.GetAttribute("CAT_FIELD"), found.Where(t => string.Equals(t.Item1, map.GetAttribute("CAT_NAME"), StringComparison.OrdinalIgnoreCase)).Select(t => t.Item2));
                return;
            }
            Put(db, r.Head, meta.GetAttribute("NAME_FIELD"), found.Select(t => t.Item1));
            Put(db, r.Head, meta.GetAttribute("VALUE_FIELD"), found.Select(t => t.Item2));
        }

        // Stores values into a field as a commit's FIELD element would (P for text, SUB else).
        private static void Put(Database db, StoredPart part, string name, IEnumerable<string> values)
        {
            FieldDef def = db.Field(name);
            if (def == null) throw new XpiError(ErrNotFound, "No field " + name + " in " + db.Name);
            XmlElement field = new XmlDocument().CreateElement("FIELD");
            field.SetAttribute("NAME", name);
            foreach (string v in values)
            {
                if (def.Type == 14) field.InnerText = v;
                else Add(field, def.Type == 1 ? "P" : "SUB", v);
            }
            db.PutValues(part, field);
        }
    }
}
