/*
 * Tests conversion of a TdbStringField's bytes to HTML or MIME-encoded HTML by running the
 * converter executable that the TRIPCOF environment variable names. The constructor points TRIPCOF
 * at the TripCof binary beside the test assembly before each test. Every test instance gets its
 * own temporary directory, which Dispose deletes. Fields built with a null record convert freely,
 * while a field read back through a logged-in StandIn session is refused for lack of a licence.
 * Further cases cover a posted page whose trailer is split between two reads, a TdbHttpServer
 * after a client reset, an unsupported rendition type and converter failures.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

using TelraNo.Trip.Obsaria.Data;
using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Utils;
using Xunit;

namespace TelraNo.Trip.Obsaria.Tests
{
    /// <summary>
    /// Client-side HTML conversion through the stand-in converter (stubs/TripCof, named by TRIPCOF).
    /// </summary>
    public class CofTests : IClassFixture<StandIn>, IDisposable
    {
        /// <summary>
        /// Resolved against AppContext.BaseDirectory, the folder the tests run from, with the .exe
        /// suffix added only on Windows.
        /// </summary>
        private static readonly string Cof = Path.Combine(AppContext.BaseDirectory, OperatingSystem.IsWindows() ? "TripCof.exe" : "TripCof");
        private readonly StandIn m_server;
        /// <summary>
        /// CreateTempSubdirectory makes a new, uniquely named folder with the "cof" prefix. Each
        /// test instance therefore writes its outputs apart from other tests.
        /// </summary>
        private readonly string m_dir = Directory.CreateTempSubdirectory("cof").FullName;

        public CofTests(StandIn server)
        {
            m_server = server;
            // Environment variables are process-wide, and one test points TRIPCOF at a missing
            // file. Setting it again here restores the real converter for every later test.
            Environment.SetEnvironmentVariable("TRIPCOF", Cof);
        }

        public void Dispose()
        {
            // The recursive delete also removes the converted files the test wrote.
            Directory.Delete(m_dir, true);
        }

        // A field made without a session, holding the document.
        private static TdbStringField Document(string text)
        {
            TdbStringField f = new TdbStringField((TdbRecord)null, "DOC");
            // The converter works from these UTF-8 bytes, not from the original path passed to
            // Convert.
            f.Blob = Encoding.UTF8.GetBytes(text);
            return f;
        }

        [Fact]
        public void PlainTextConvertsToHtmlAndMimeEncodedHtml()
        {
            // The ampersand and the newline check escaping and line keeping in the output.
            TdbStringField f = Document("Fish & chips\nat noon");
            string original = Path.Combine(m_dir, "menu.txt");
            // The arguments are the rendition, the original path that supplies a base name, the
            // output directory and the output name. The last three stay at null, null and false
            // throughout.
            f.Convert(TdbRenditionType.BasicHTML, original, m_dir, "page.html", null, null, false);
            // The text is wrapped in pre, the ampersand becomes &amp; and the newline is kept as
            // it is.
            Assert.Contains("<pre>Fish &amp; chips\nat noon</pre>", File.ReadAllText(Path.Combine(m_dir, "page.html")));

            // No directory or name: the original's directory and name with .mht; the converter posts it.
            f.Convert(TdbRenditionType.MimeEncodedHTML, original, null, null, null, null, false);
            // With no directory or name given, the output lands in the original's folder, m_dir,
            // as menu.mht.
            string mht = File.ReadAllText(Path.Combine(m_dir, "menu.mht"));
            Assert.StartsWith("MIME-Version: 1.0", mht);
            // Nothing may follow the closing html tag, so the body is the last part of the MIME
            // text.
            Assert.EndsWith("<pre>Fish &amp; chips\nat noon</pre></body></html>", mht);
        }

        [Fact]
        public void PostedPageWhoseTrailerFallsAcrossTwoReads()
        {
            // 127 bytes of headers and tags around the text: a posted page of 8,189 bytes, so a
            // read of 8,192 bytes ends inside the trailer.
            string text = new string('x', 8062);
            Document(text).Convert(TdbRenditionType.MimeEncodedHTML, Path.Combine(m_dir, "menu.txt"), null, null, null, null, false);
            // The file length must be exactly the 8,062 characters plus the 127 surrounding bytes,
            // so no trailer byte split across the two reads is lost or doubled.
            Assert.Equal(8189, new FileInfo(Path.Combine(m_dir, "menu.mht")).Length);
        }

        [Fact]
        public async Task DocumentServerOutlivesAClientThatLeavesBeforeAsking()
        {
            // The server serves the four bytes "menu" from the memory stream. The test reads the
            // listening port from server.Port rather than choosing one itself.
            TdbHttpServer server = new TdbHttpServer(new MemoryStream(Encoding.UTF8.GetBytes("menu")), m_dir, 0);
            server.Start();
            // The client connects and is disposed at the end of the using block without sending a
            // request.
            using (TcpClient gone = new TcpClient("127.0.0.1", server.Port))
            {
                // Closed with a reset, before any request.
                gone.LingerState = new LingerOption(true, 0);
            }
            // A new request after the reset must still get the whole body, which shows the server
            // keeps accepting.
            Assert.Equal("menu", await new HttpClient().GetStringAsync("http://127.0.0.1:" + server.Port + "/"));
            server.Stop();
        }

        [Fact]
        public void FieldOfARecordReadThroughASessionIsRefusedWithoutLicence()
        {
            TdbSession s = m_server.Login(StandIn.Manager, StandIn.ManagerPassword);
            TdbRecord rec = new TdbRecord(s);
            rec.Database = "BOOKFORMS";
            ((TdbStringField)rec.Head.CreateField("FORM", TdbFieldType.StringField)).Blob = Encoding.UTF8.GetBytes("form");
            // Commit stores the record, and the server gives it the RecordId that the second
            // record copies.
            rec.Commit();
            TdbRecord back = new TdbRecord(s);
            back.Database = "BOOKFORMS";
            back.RecordId = rec.RecordId;
            // Reading the record back through the session ties its fields to that session, which
            // is the case refused below.
            back.Get();

            TdbException ex = Assert.Throws<TdbException>(() => ((TdbStringField)back.Head["FORM"]).Convert(
                TdbRenditionType.BasicHTML, Path.Combine(m_dir, "form.txt"), m_dir, null, null, null, false));
            Assert.Contains("HTML conversion requires license for TRIPcof, TRIPview or TRIPview-C.", ex.Message);
            // With a directory but no name the output would be form.html. Its absence shows the
            // refusal comes before any file is written.
            Assert.False(File.Exists(Path.Combine(m_dir, "form.html")));
        }

        [Fact]
        public void UnsupportedRenditionTypeIsRefused()
        {
            // Only HTML renditions are accepted, so TripXmlExport gives INVALID_PARAMETER before
            // the converter is run.
            Assert.Equal(TdbError.INVALID_PARAMETER, StandIn.Code(() => Document("x").Convert(
                TdbRenditionType.TripXmlExport, Path.Combine(m_dir, "x.txt"), m_dir, null, null, null, false)));
        }

        [Fact]
        public void ConverterFailuresEndTheConversion()
        {
            // The stand-in converter answers a document that isn't text with an error packet.
            TdbStringField binary = new TdbStringField((TdbRecord)null, "DOC");
            binary.Blob = new byte[] { 0x50, 0x4B, 0x03, 0x04, 0x00, 0xFF };
            TdbException ex = Assert.Throws<TdbException>(() => binary.Convert(
                TdbRenditionType.BasicHTML, Path.Combine(m_dir, "a.zip"), m_dir, null, null, null, false));
            // An error packet from the converter surfaces as GENERAL_ERROR, with the converter's
            // message naming the original file a.zip.
            Assert.Equal(TdbError.GENERAL_ERROR, ex.Code);
            Assert.Contains("Document converter: a.zip can't be read", ex.Message);

            // The variable is pointed at a file that does not exist inside the test's temporary
            // folder.
            Environment.SetEnvironmentVariable("TRIPCOF", Path.Combine(m_dir, "none"));
            // A missing converter gives UNSUPPORTED, which keeps it apart from a converter that
            // runs and fails.
            Assert.Equal(TdbError.UNSUPPORTED, StandIn.Code(() => Document("x").Convert(
                TdbRenditionType.BasicHTML, Path.Combine(m_dir, "x.txt"), m_dir, null, null, null, false)));
        }
    }
}
