/*
 * Binary string fields, their renditions, text extraction and NLP are checked here by round trips
 * through the server. Each test builds its own database with Docs, so records never collide
 * between tests that share the class fixture. A record is filled and committed, then read back
 * into a fresh TdbRecord through Fetch, so the assertions see what the server kept rather than
 * client state. Size decides the transfer: a 2,500,000-byte blob comes back as a stream, while the
 * 58-byte Report comes back inline unless a fetch template caps the size below it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

using TelraNo.Trip.Obsaria.Data;
using TelraNo.Trip.Obsaria.Database;
using TelraNo.Trip.Obsaria.Session;
using Xunit;

namespace TelraNo.Trip.Obsaria.Tests
{
    /// <summary>
    /// xUnit shares one fixture across all tests of the class but builds a new instance of this
    /// class for every test.
    /// </summary>
    public class BinaryFieldTests : IClassFixture<StandIn>
    {
        /// <summary>
        /// Every helper and test runs its calls on this one manager session.
        /// </summary>
        private readonly TdbSession m_s;

        public BinaryFieldTests(StandIn server)
        {
            // Because the constructor runs once per test, each test logs in afresh.
            m_s = server.Login(StandIn.Manager, StandIn.ManagerPassword);
        }

        /// <summary>
        /// The blank lines use "\n\n" once and "\r\n\r\n" once, and extraction still yields three
        /// paragraphs. The text has 10 words and 58 bytes (13 + 2 + 19 + 4 + 20), which are the
        /// Words and Bytes properties the extraction test expects.
        /// </summary>
        private static readonly byte[] Report = Encoding.UTF8.GetBytes("Annual Report\n\nSales grew in Oslo.\r\n\r\nThe board met twice.");

        // A new database of documents with extraction and NLP target fields.
        private TdbDatabaseDesign Docs(string name)
        {
            // The database design goes through Put and is then read back with Get, so callers work
            // with the design as the server stored it.
            TdbDatabaseDesign d = new TdbDatabaseDesign(m_s);
            d.Name = name;
            // Each entry is NAME:TYPE; for example "BODY:TEXT" gives field BODY of type TEXT.
            // Every type here is one that Database.TypeNumber accepts, so the Put does not fail
            // with the bad-operation error.
            foreach (string f in "DOC:STRING COPY:STRING BODY:TEXT NOTES:TEXT PNAME:PHRASE PVALUE:PHRASE KEYWORDS:PHRASE NAMES:PHRASE TNAME:PHRASE TVALUE:PHRASE".Split(' '))
            {
                TdbFieldDesign fd = new TdbFieldDesign();
                fd.Name = f.Split(':')[0];
                fd.Type = f.Split(':')[1];
                d.AddField(fd);
            }
            d.Put();
            d = new TdbDatabaseDesign(m_s);
            d.Get(name);
            return d;
        }

        /// <summary>
        /// With no templates the record comes back in the default way; each template given changes
        /// how one field is fetched, as in the size cap and rendition tests below.
        /// </summary>
        private TdbRecord Fetch(TdbDatabaseDesign d, int id, params TdbFieldTemplate[] template)
        {
            // The false flag here differs from the true used for records that are about to be
            // committed as new.
            TdbRecord rec = new TdbRecord(m_s, d, false);
            rec.RecordId = id;
            foreach (TdbFieldTemplate t in template) rec.AddToTemplate(t);
            rec.Get();
            return rec;
        }

        private static TdbStringField Str(TdbRecord rec, string name)
        {
            // The cast only holds for STRING fields, which is why the helper is used only with DOC
            // and COPY.
            return (TdbStringField)rec.Head[name];
        }

        private static string Text(TdbRecord rec, string name)
        {
            // Joining with "|" lets a multi-value field be compared as one string.
            return string.Join("|", rec.Head[name].Values);
        }

        [Fact]
        public void SmallDocumentsGoInlineAndBack()
        {
            TdbDatabaseDesign d = Docs("SMALLDOCS");
            string file = Path.GetTempFileName(), copy = file + ".out";
            // The four bytes include 0 and 255, so the check shows that nothing along the way
            // alters raw bytes.
            File.WriteAllBytes(file, new byte[] { 0, 1, 2, 255 });
            TdbRecord rec = new TdbRecord(m_s, d, true);
            Str(rec, "DOC").Blob = Report;
            Str(rec, "COPY").CopyFromFile(file);
            rec.Commit();

            TdbRecord back = Fetch(d, rec.RecordId);
            // A document this small is expected inline, not as a stream.
            Assert.False(Str(back, "DOC").IsStream);
            Assert.Equal(Report, Str(back, "DOC").Blob);
            // FieldSize counts bytes, so it equals the blob length.
            Assert.Equal(Report.Length, back.Head["DOC"].FieldSize);
            Str(back, "COPY").CopyToFile(copy);
            Assert.Equal(new byte[] { 0, 1, 2, 255 }, File.ReadAllBytes(copy));
        }

        [Fact]
        public void LargeDocumentsStreamBothWays()
        {
            TdbDatabaseDesign d = Docs("BIGDOCS");
            // Random is seeded with 7, so the 2,500,000 bytes are the same on every run.
            byte[] big = new byte[2500000];
            new Random(7).NextBytes(big);
            TdbRecord rec = new TdbRecord(m_s, d, true);
            Str(rec, "DOC").Blob = big;
            Str(rec, "COPY").Blob = Report;
            rec.Commit();
            // Once the commit finishes, no upload stream for DOC is left in the session's sink.
            Assert.Null(m_s.UploadSink.GetStream("DOC", 0, ""));

            TdbRecord back = Fetch(d, rec.RecordId);
            Assert.True(Str(back, "DOC").IsStream);
            Assert.Equal(big.Length, back.Head["DOC"].FieldSize);
            Assert.True(big.SequenceEqual(Str(back, "DOC").Blob));
            string file = Path.GetTempFileName();
            // The file copy is read from a new fetch rather than from the record whose Blob was
            // already read above.
            Str(Fetch(d, rec.RecordId), "DOC").CopyToFile(file);
            Assert.True(big.SequenceEqual(File.ReadAllBytes(file)));

            // Two records of one insert, each streaming its own document up.
            byte[] other = big.Reverse().ToArray();
            TdbRecord a = new TdbRecord(m_s, d, true), b = new TdbRecord(m_s, d, true);
            Str(a, "DOC").Blob = big;
            Str(b, "DOC").Blob = other;
            TdbRecordSet rs = new TdbRecordSet(m_s);
            rs.Database = "BIGDOCS";
            rs.Insert(new[] { a, b });
            // Each record of the single Insert gets back its own document, so the two uploads are
            // not mixed.
            Assert.True(big.SequenceEqual(Str(Fetch(d, rs.Records[0].RecordId), "DOC").Blob));
            Assert.True(other.SequenceEqual(Str(Fetch(d, rs.Records[1].RecordId), "DOC").Blob));

            // A small document streams past the size the fetch asks for.
            back = Fetch(d, rec.RecordId, new TdbFieldTemplate("COPY", TdbFieldFetchType.EntireValue, 10));
            Assert.True(Str(back, "COPY").IsStream);
            Assert.Equal(Report, Str(back, "COPY").Blob);
        }

        [Fact]
        public void RenditionsAreHtmlWithHitsMarked()
        {
            TdbDatabaseDesign d = Docs("RENDDOCS");
            TdbRecord rec = new TdbRecord(m_s, d, true);
            // The ampersand and the blank line let the HTML check cover escaping and paragraph
            // splitting.
            Str(rec, "DOC").Blob = Encoding.UTF8.GetBytes("Oslo & Bergen\n\nSales in Oslo grew.");
            rec.Head["BODY"].AppendValue("Sales figures");
            rec.Commit();

            TdbStringField html = Str(Fetch(d, rec.RecordId, new TdbRendition("DOC", TdbRenditionType.BasicHTML)), "DOC");
            Assert.Equal(TdbRenditionType.BasicHTML, html.RenditionType);
            Assert.Contains("<p>Oslo &amp; Bergen</p><p>Sales in Oslo grew.</p>", html.Rendition);
            // A field that holds a rendition refuses a Blob read with INVALID_PARAMETER.
            Assert.Equal(TdbError.INVALID_PARAMETER, StandIn.Code(() => { var b = html.Blob; }));
            TdbStringField mime = Str(Fetch(d, rec.RecordId, new TdbRendition("DOC", TdbRenditionType.MimeEncodedHTML)), "DOC");
            Assert.Equal(TdbRenditionType.MimeEncodedHTML, mime.RenditionType);
            Assert.Contains("multipart/related", mime.Rendition);
            string file = Path.GetTempFileName();
            mime.CopyToFile(file);
            // CopyToFile on a rendition writes the rendition text as UTF-8 bytes.
            Assert.Equal(Encoding.UTF8.GetBytes(mime.Rendition), File.ReadAllBytes(file));
            // A file loaded into it replaces the rendition.
            File.WriteAllBytes(file, Report);
            mime.CopyFromFile(file);
            Assert.Equal(Report, mime.Blob);

            // Words of the query that hit the source text field are marked; OSLO is not in BODY.
            TdbRecord template = new TdbRecord(m_s, d, false);
            // Hits are taken from BODY, which holds "Sales figures", while the marked text is
            // DOC's rendition.
            template.AddToTemplate(new TdbHighlightRendition("DOC", "BODY", TdbRenditionType.BasicHTML));
            TdbRecordSet rs = new TdbRecordSet(m_s);
            rs.Database = "RENDDOCS";
            rs.Query = "sales OR oslo";
            rs.RetrievalTemplate = template;
            rs.Get();
            // Only "sales" matches BODY, ignoring case, so Oslo stays unmarked although the query
            // names it.
            Assert.Contains("<p><b class=\"hit\">Sales</b> in Oslo grew.</p>", Str(rs.Records[0], "DOC").Rendition);
        }

        [Fact]
        public void TextIsExtractedFromFileStreamStoredCopyAndTarget()
        {
            TdbDatabaseDesign d = Docs("EXTRDOCS");
            // A GUID keeps the file name unique, and its short name comes back as the FileName
            // property.
            string file = Path.Combine(Path.GetTempPath(), "report-" + Guid.NewGuid() + ".txt");
            File.WriteAllBytes(file, Report);
            TdbRecord rec = new TdbRecord(m_s, d, true);
            Str(rec, "DOC").Blob = Report;
            TdbTextExtractionInfo body = ((TdbTextField)rec.Head["BODY"]).TextExtractionInfo;
            body.ExtractText = true;
            body.FileName = file;
            body.BinaryCopyField = "COPY";
            body.PropertyNameField = "PNAME";
            // BODY is extracted from the file, a binary copy of the file goes into COPY, and
            // property names and values go into PNAME and PVALUE.
            body.PropertyValueField = "PVALUE";
            TdbTextExtractionInfo notes = ((TdbTextField)rec.Head["NOTES"]).TextExtractionInfo;
            notes.ExtractText = true;
            // NOTES is extracted from an in-memory stream instead of a file.
            notes.Stream = new MemoryStream(Encoding.UTF8.GetBytes("one\n\ntwo"));
            rec.Commit();

            TdbRecord back = Fetch(d, rec.RecordId);
            Assert.Equal("Annual Report|Sales grew in Oslo.|The board met twice.", Text(back, "BODY"));
            Assert.Equal("one|two", Text(back, "NOTES"));
            Assert.Equal(Report, Str(back, "COPY").Blob);
            Assert.Equal("Title|Words|Bytes|FileName", Text(back, "PNAME"));
            // Title is the first paragraph; Words is 10 and Bytes 58 for Report.
            Assert.Equal("Annual Report|10|" + Report.Length + "|" + Path.GetFileName(file), Text(back, "PVALUE"));

            // From the stored copy, and from a string field to its TARGET.
            TdbTextExtractionInfo stored = ((TdbTextField)back.Head["NOTES"]).TextExtractionInfo;
            stored.ExtractText = true;
            stored.BinaryCopyField = "COPY";
            // NOTES is extracted again, this time from the copy already stored in COPY rather than
            // from a new upload.
            stored.ExtractFromStored = true;
#pragma warning disable CS0618
            Str(back, "DOC").ExtractionTarget = "BODY";
#pragma warning restore CS0618
            Str(back, "DOC").PropertyNameField = "TNAME";
            Str(back, "DOC").PropertyValueField = "TVALUE";
            File.WriteAllText(file, "Fresh text");
            // Loading the file into DOC extracts "Fresh text" into BODY, the target, with the
            // property fields set above.
            Str(back, "DOC").CopyFromFile(file);
            back.Commit();
            back = Fetch(d, rec.RecordId);
            // COPY still holds Report, so NOTES gets the original three paragraphs.
            Assert.Equal("Annual Report|Sales grew in Oslo.|The board met twice.", Text(back, "NOTES"));
            Assert.Equal("Fresh text", Text(back, "BODY"));
            Assert.Equal("Title|Words|Bytes", Text(back, "TNAME"));
            // "Fresh text" has 2 words and 10 bytes. No FileName property is expected for this
            // extraction.
            Assert.Equal("Fresh text|2|10", Text(back, "TVALUE"));

            // A field serialized alone, with no session given, uses its own or none.
            TdbTextField alone = (TdbTextField)Fetch(d, rec.RecordId).Head["NOTES"];
            alone.TextExtractionInfo.ExtractText = true;
            alone.TextExtractionInfo.FileName = file;
            // With a null session and a file name set, the serialized field carries CALLBACK "T".
            Assert.Equal("T", alone.serialize(null, new XmlDocument(), false).GetAttribute("CALLBACK"));
            alone.TextExtractionInfo.StringField = Str(back, "COPY");
            // Setting a string field as the source still leaves CALLBACK "T".
            Assert.Equal("T", alone.serialize(null, new XmlDocument(), false).GetAttribute("CALLBACK"));
            m_s.UploadSink.Clear();
            TdbTextField loose = new TdbTextField("NOTES");
            loose.TextExtractionInfo.ExtractText = true;
            loose.TextExtractionInfo.Stream = new MemoryStream(Report);
            // A field not tied to any record, with only a stream as its source, serializes the
            // stream bytes inline as Base64.
            Assert.Equal(Convert.ToBase64String(Report), loose.serialize(null, new XmlDocument(), false).InnerText);
        }

        [Fact]
        public void NlpFillsKeywordsAndMetadata()
        {
            TdbDatabaseDesign d = Docs("NLPDOCS");
            TdbRecord rec = new TdbRecord(m_s, d, true);
            // "river" occurs three times and "London" twice, which is why the keyword list is
            // expected to begin "river|london|".
            rec.Head["BODY"].AppendValue("The river Thames runs through London. Boats on the river pass the river banks. In 1666 London burned.");
            rec.NlpInfo.AddInputField("BODY");
            rec.NlpInfo.ExtractKeywords = true;
            rec.NlpInfo.KeywordField = "KEYWORDS";
            rec.NlpInfo.ExtractMetadata = true;
            rec.NlpInfo.FieldMapping = TdbNlpInfo.FieldMappingType.Fields;
            rec.NlpInfo.MapMetadataField("Name", "NAMES");
            rec.Commit();
            TdbRecord back = Fetch(d, rec.RecordId);
            Assert.StartsWith("river|london|", Text(back, "KEYWORDS"));
            // London is named twice in the text but appears once among the names.
            Assert.Equal("Thames|London", Text(back, "NAMES"));

            // Metadata as tuples; German stop words are no keywords.
            TdbRecord other = new TdbRecord(m_s, d, true);
            other.Head["BODY"].AppendValue("Built in 1890 by Smith.");
            other.NlpInfo.AddInputField("BODY");
            other.NlpInfo.ExtractMetadata = true;
            other.NlpInfo.FieldMapping = TdbNlpInfo.FieldMappingType.Tuples;
            other.NlpInfo.SetMetadataTupleFields("TNAME", "TVALUE");
            other.Commit();
            back = Fetch(d, other.RecordId);
            // In tuple mapping, the names go into TNAME and the values at the same positions into
            // TVALUE.
            Assert.Equal("Number|Name", Text(back, "TNAME"));
            Assert.Equal("1890|Smith", Text(back, "TVALUE"));

            TdbRecord german = new TdbRecord(m_s, d, true);
            german.Head["NOTES"].AppendValue("Der Hund und die Katze und der Vogel und das Pferd.");
            german.Head["BODY"].AppendValue("Boats");
            german.NlpInfo.SetInputLanguage("GER");
            german.NlpInfo.ExtractKeywords = true;
            german.NlpInfo.KeywordField = "KEYWORDS";
            // With no input fields, every text field is read, for this commit alone.
            german.Commit();
            // BODY's "Boats" comes first. The German articles and "und" are left out.
            Assert.Equal("boats|hund|katze|vogel|pferd", Text(Fetch(d, german.RecordId), "KEYWORDS"));
            german.NlpInfo.AddInputField("NOTES");
            german.Commit();
            // With NOTES as the only input field, "boats" from BODY drops out of the keywords.
            Assert.Equal("hund|katze|vogel|pferd", Text(Fetch(d, german.RecordId), "KEYWORDS"));
        }

        [Fact]
        public void MistakesAreRefusedAndDropTheCommitsStreams()
        {
            TdbDatabaseDesign d = Docs("BADDOCS");
            TdbRecord rec = new TdbRecord(m_s, d, true);
            Str(rec, "DOC").Blob = new byte[2100000];
            TdbTextExtractionInfo body = ((TdbTextField)rec.Head["BODY"]).TextExtractionInfo;
            body.ExtractText = true;
            body.FileName = Path.Combine(Path.GetTempPath(), "missing-" + Guid.NewGuid());
            // The commit carries a 2,100,000-byte document and an extraction from a file that does
            // not exist, and it fails with -8.
            Assert.Equal(-8, StandIn.Code(rec.Commit));
            // The failed commit also leaves no DOC upload stream behind.
            Assert.Null(m_s.UploadSink.GetStream("DOC", 0, ""));

            body.ExtractText = false;
            rec.NlpInfo.ExtractKeywords = true;
            // Asking for keywords with no keyword field set makes the commit fail with
            // GENERAL_ERROR.
            Assert.Equal(TdbError.GENERAL_ERROR, StandIn.Code(rec.Commit));
            // Choosing BODY, a TEXT field, as the keyword field is refused with -6 when the
            // property is set.
            Assert.Equal(-6, StandIn.Code(() => rec.NlpInfo.KeywordField = "BODY"));
        }
    }
}
