// Stand-in for the document converter (not the real product): a console program that connects
// back to the launcher's port, answers the handshake, reads the document from its URL and sends
// its text (text mode) or an HTML page of it (html; mhtml is posted to the -output URL) in the
// TripCofPacket format, or an error packet for a document it can't read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace TripCof
{
    public static class Program
    {
        private const int OT_ERROR = -1, OT_TEXT = 1, OT_BINARY = 3, OT_HANDSHAKE = 5;

        // Usage: TripCof -port N -input URL -name NAME -mode text|html|mhtml [-output URL] (other options are read and ignored)
        public static int Main(string[] args)
        {
            Dictionary<string, string> opt = new Dictionary<string, string>();
            for (int i = 0; i < args.Length; i++)
                if (args[i].StartsWith("-")) opt[args[i]] = i + 1 < args.Length ? args[i + 1] : "";
            using (TcpClient client = new TcpClient("127.0.0.1", int.Parse(opt["-port"])))
            {
                NetworkStream s = client.GetStream();
                s.Write(Packet(OT_HANDSHAKE));
                byte[] reply = new byte[9];
                s.ReadExactly(reply);
                if (BitConverter.ToInt32(reply, 5) != OT_HANDSHAKE) return 1;

                string text;
                try
                {
                    byte[] doc = new HttpClient().GetByteArrayAsync(opt["-input"]).Result;
                    text = new UTF8Encoding(false, true).GetString(doc);
                    if (text.Contains('\0')) throw new InvalidDataException("binary data");
                }
                catch (Exception ex)
                {
                    s.Write(Packet(OT_ERROR, Str(opt["-name"] + " can't be read: " + (ex.InnerException ?? ex).Message)));
                    return 2;
                }
                if (Regex.IsMatch(opt["-name"], @"\.html?$", RegexOptions.IgnoreCase))
                    text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));

                string mode = opt["-mode"];
                if (mode == "text")
                {
                    s.Write(Packet(OT_TEXT, Str(text)));
                    return 0;
                }
                string page = "<html><body><pre>" + WebUtility.HtmlEncode(text) + "</pre></body></html>";
                if (mode == "mhtml")
                    page = "MIME-Version: 1.0\r\nContent-Type: text/html; charset=utf-8\r\nContent-Location: "
                        + Path.ChangeExtension(opt["-name"], ".html") + "\r\n\r\n" + page;
                byte[] data = Encoding.UTF8.GetBytes(page);
                if (mode == "mhtml" && opt.ContainsKey("-output"))
                    Post(new Uri(opt["-output"]), data);
                else
                    s.Write(Packet(OT_BINARY, Element('B', data)));
            }
            return 0;
        }

        // The posted output ends with the receiver's trailer; waits for its answer.
        private static void Post(Uri url, byte[] data)
        {
            using (TcpClient c = new TcpClient(url.Host, url.Port))
            {
                NetworkStream ns = c.GetStream();
                ns.Write(Encoding.ASCII.GetBytes("POST " + url.AbsolutePath + " HTTP/1.1\r\nHost: " + url.Authority + "\r\n\r\n"));
                ns.Write(data);
                ns.Write(Encoding.ASCII.GetBytes("HoXXoH"));
                if (!new StreamReader(ns).ReadLine().Contains(" 200 ")) throw new IOException("output not taken");
            }
        }

        // Length (little-endian, of the body), then the body: 'I' type, then the elements.
        private static byte[] Packet(int type, byte[] elements = null)
        {
            byte[] body = Element('I', BitConverter.GetBytes(type));
            if (elements != null) body = [.. body, .. elements];
            return [.. BitConverter.GetBytes(body.Length), .. body];
        }

        // A tag byte, then 'I' a four-byte value, 'S' and 'B' a length and the bytes.
        private static byte[] Element(char tag, byte[] value)
        {
            return tag == 'I' ? [(byte)tag, .. value] : [(byte)tag, .. BitConverter.GetBytes(value.Length), .. value];
        }

        private static byte[] Str(string text)
        {
            return Element('S', Encoding.UTF8.GetBytes(text));
        }
    }
}
