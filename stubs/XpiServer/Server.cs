// Stand-in for the text-database server (not the real product): listens on loopback for the
// client's TCP frames (plain or AES-encrypted) and HTTP posts, and hands every request to the
// one Dispatcher.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;

namespace XpiServer
{
    public class Server : IDisposable
    {
        private readonly Dispatcher m_dispatcher;
        private readonly RSA m_rsa = RSA.Create(2048);
        private readonly Dictionary<string, ServerSession> m_webSessions = new Dictionary<string, ServerSession>();
        private readonly List<TcpClient> m_clients = new List<TcpClient>();
        private TcpListener m_tcp;
        private HttpListener m_http;
        private volatile bool m_stopped;

        public Server(string seedPath)
        {
            m_dispatcher = new Dispatcher(new Store(seedPath));
        }

        public Store Store { get { return m_dispatcher.Store; } }
        public int TcpPort { get; private set; }
        public int HttpPort { get; private set; }

        // Port 0 takes a free port.
        public void Start(int tcpPort, int httpPort)
        {
            m_tcp = new TcpListener(IPAddress.Loopback, tcpPort);
            m_tcp.Start();
            TcpPort = ((IPEndPoint)m_tcp.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true }.Start();

            HttpPort = httpPort != 0 ? httpPort : FreePort();
            m_http = new HttpListener();
            m_http.Prefixes.Add("http://127.0.0.1:" + HttpPort + "/");
            m_http.Prefixes.Add("http://localhost:" + HttpPort + "/");
            m_http.Start();
            new Thread(HttpLoop) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            m_stopped = true;
            if (m_tcp != null) m_tcp.Stop();
            if (m_http != null) m_http.Close();
        }

        // For tests: ends every open TCP connection as a broken network would.
        public void DropConnections()
        {
            lock (m_clients)
                foreach (TcpClient client in m_clients) client.Client.Shutdown(SocketShutdown.Both);
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        // ---- TCP ----

        private void AcceptLoop()
        {
            while (!m_stopped)
            {
                TcpClient client;
                try { client = m_tcp.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            ServerSession session = new ServerSession();
            lock (m_clients) m_clients.Add(client);
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    XmlDocument hello = Parse(ReadFrame(stream) ?? throw new IOException("The client closed the connection."));
                    bool encrypt = hello.DocumentElement.GetAttribute("ENCRYPT_VER").Length > 0;
                    session.AnswersFieldData = hello.DocumentElement.HasAttributes;
                    XmlDocument info = new XmlDocument();
                    XmlElement host = info.CreateElement("HOST");
                    info.AppendChild(host);
                    host.SetAttribute("VERSION", Dispatcher.KernelVersion);
                    if (encrypt) host.SetAttribute("ENCRYPTED", Convert.ToBase64String(m_rsa.ExportSubjectPublicKeyInfo()));
                    WriteFrame(stream, Encoding.UTF8.GetBytes(info.OuterXml));
                    ChunkCrypt crypt = null;
                    if (encrypt) crypt = new ChunkCrypt(m_rsa.Decrypt(ReadFrame(stream) ?? throw new IOException("The client closed the connection."), RSAEncryptionPadding.OaepSHA256));
                    session.Notifier = notify =>
                    {
                        byte[] message = Encoding.UTF8.GetBytes(notify.OuterXml);
                        WriteFrame(stream, crypt != null ? crypt.Encrypt(message) : message);
                        byte[] answer = ReadFrame(stream) ?? throw new IOException("The client closed the connection.");
                        return Parse(crypt != null ? crypt.Decrypt(answer) : answer);
                    };
                    while (!m_stopped)
                    {
                        byte[] data = ReadFrame(stream);
                        if (data == null) return;
                        if (crypt != null) data = crypt.Decrypt(data);
                        byte[] reply = Encoding.UTF8.GetBytes(m_dispatcher.Dispatch(session, Parse(data)).OuterXml);
                        WriteFrame(stream, crypt != null ? crypt.Encrypt(reply) : reply);
                    }
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            finally
            {
                lock (m_clients) m_clients.Remove(client);
                m_dispatcher.Disconnect(session);
            }
        }

        private static XmlDocument Parse(byte[] data)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(new MemoryStream(data));
            return doc;
        }

        private static byte[] ReadFrame(Stream stream)
        {
            byte[] head = ReadFully(stream, 4);
            if (head == null) return null;
            return ReadFully(stream, head[0] | (head[1] << 8) | (head[2] << 16) | (head[3] << 24));
        }

        private static byte[] ReadFully(Stream stream, int length)
        {
            byte[] data = new byte[length];
            int done = 0;
            while (done < length)
            {
                int n = stream.Read(data, done, length - done);
                if (n <= 0) return null;
                done += n;
            }
            return data;
        }

        private static void WriteFrame(Stream stream, byte[] data)
        {
            byte[] frame = new byte[data.Length + 4];
            BitConverter.GetBytes(data.Length).CopyTo(frame, 0);
            data.CopyTo(frame, 4);
            stream.Write(frame, 0, frame.Length);
        }

        // ---- HTTP: /tripxpi/ws and /tripgrid/router, one server session per JSESSIONID ----

        private void HttpLoop()
        {
            while (!m_stopped)
            {
                HttpListenerContext context;
                try { context = m_http.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => ServeHttp(context));
            }
        }

        private void ServeHttp(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                string path = context.Request.Url.AbsolutePath;
                if (context.Request.HttpMethod != "POST" || (path != "/tripxpi/ws" && path != "/tripgrid/router"))
                {
                    response.StatusCode = 404;
                    return;
                }
                ServerSession session = WebSession(context.Request.Headers["Cookie"], response);
                XmlDocument request;
                try { request = new XmlDocument(); request.Load(context.Request.InputStream); }
                catch (XmlException)
                {
                    response.StatusCode = 400;
                    return;
                }
                byte[] reply = Encoding.UTF8.GetBytes(m_dispatcher.Dispatch(session, request).OuterXml);
                response.ContentType = "text/xml; charset=utf-8";
                response.ContentLength64 = reply.Length;
                response.OutputStream.Write(reply, 0, reply.Length);
            }
            catch (Exception)
            {
                response.StatusCode = 500;
            }
            finally
            {
                try { response.Close(); } catch (Exception) { }
            }
        }

        // Reads the first name=value pair of the Cookie header; a new session gets a new cookie.
        private ServerSession WebSession(string cookie, HttpListenerResponse response)
        {
            string id = null;
            if (cookie != null)
                foreach (string part in cookie.Split(';'))
                {
                    string pair = part.Trim();
                    if (pair.StartsWith("JSESSIONID=")) { id = pair.Substring(11); break; }
                }
            lock (m_webSessions)
            {
                ServerSession session;
                if (id != null && m_webSessions.TryGetValue(id, out session) && !session.Closed) return session;
                id = Guid.NewGuid().ToString("N");
                session = new ServerSession();
                m_webSessions[id] = session;
                response.Headers.Add("Set-Cookie", "JSESSIONID=" + id + "; Path=/; HttpOnly");
                return session;
            }
        }
    }

    // The client's chunk format: 16-byte IV, chunk count (4 bytes LE), then per chunk the cipher
    // length and plain length (2 bytes LE each) and the AES-256-CBC cipher text of that chunk.
    internal class ChunkCrypt
    {
        private const int ChunkSize = 8192;
        private readonly Aes m_aes = Aes.Create();

        public ChunkCrypt(byte[] key)
        {
            m_aes.Key = key;
        }

        public byte[] Decrypt(byte[] data)
        {
            byte[] iv = new byte[16];
            Array.Copy(data, iv, 16);
            int count = BitConverter.ToInt32(data, 16);
            MemoryStream plain = new MemoryStream();
            int pos = 20;
            for (int i = 0; i < count; i++)
            {
                int cipherLength = data[pos] | (data[pos + 1] << 8);
                byte[] chunk = m_aes.DecryptCbc(new ReadOnlySpan<byte>(data, pos + 4, cipherLength), iv);
                plain.Write(chunk, 0, chunk.Length);
                pos += 4 + cipherLength;
            }
            return plain.ToArray();
        }

        public byte[] Encrypt(byte[] data)
        {
            byte[] iv = RandomNumberGenerator.GetBytes(16);
            MemoryStream output = new MemoryStream();
            output.Write(iv, 0, 16);
            int count = Math.Max(1, (data.Length + ChunkSize - 1) / ChunkSize);
            output.Write(BitConverter.GetBytes(count), 0, 4);
            for (int i = 0; i < count; i++)
            {
                int plainLength = Math.Min(ChunkSize, data.Length - i * ChunkSize);
                byte[] cipher = m_aes.EncryptCbc(new ReadOnlySpan<byte>(data, i * ChunkSize, plainLength), iv);
                output.Write(BitConverter.GetBytes((ushort)cipher.Length), 0, 2);
                output.Write(BitConverter.GetBytes((ushort)plainLength), 0, 2);
                output.Write(cipher, 0, cipher.Length);
            }
            return output.ToArray();
        }
    }
}
