/*
 * Runs a small HTTP server on a background thread that handles one connection at a time, in a mode
 * chosen by the constructor: GET requests get a file or a stream, or a POST body is copied into an
 * output stream. Start opens the listener and starts ThreadMain. ThreadMain repeatedly begins an
 * asynchronous accept and waits on two events: DoAcceptTcpClientCallback stores the client in
 * m_client and sets m_clientConnected, while Stop sets m_abortSignal. For each client the header
 * is read with ReadLine and ParseGet into a numeric state that doubles as the HTTP status to
 * answer with. That state then leads to SendFile, the POST copy loop or an error header.
 */
using System;
using System.IO;
using System.Threading;
using System.Text;
using System.Net;
using System.Net.Sockets;

namespace TelraNo.Trip.Obsaria.Utils
{
    internal class TdbHttpServer
    {
        /// <summary>
        /// Marker put in m_strFileName when a stream is served instead of a file; ParseGet and
        /// SendFile compare against it to skip the file system.
        /// </summary>
        private static string GET_INPUTSTREAM = "stream://";
        private TcpListener m_listener;
        /// <summary>
        /// Written by the accept callback on another thread and read by ThreadMain;
        /// m_clientConnected orders the two, so ThreadMain reads it only after the event is set.
        /// </summary>
        private TcpClient m_client;
        private Thread m_thread;
        private String m_strFileName;
        private String m_strDirName;
        private bool m_bEnableGet;
        private bool m_bEnablePost;
        /// <summary>
        /// Sink for POST bodies; only the POST-mode constructor sets it, and the Stream property
        /// hands it back to the caller.
        /// </summary>
        private Stream m_outputStream;
        /// <summary>
        /// Served for a GET of "/" in stream mode; SendFile may replace it with an in-memory copy.
        /// </summary>
        private Stream m_inputStream;
        private ManualResetEvent m_clientConnected;
        /// <summary>
        /// Milliseconds ThreadMain waits for a client before it shuts the listener and ends the
        /// thread.
        /// </summary>
        private int m_nTimeoutValue = 60000;
        private ManualResetEvent m_abortSignal;

        /// <summary>
        /// GET mode for a file on disk: "/" returns the file itself, and any other path resolves
        /// against the file's directory.
        /// </summary>
        internal TdbHttpServer(String filename, Int32 port)
        {
            m_bEnableGet = true;
            m_bEnablePost = false;
            m_outputStream = null;
            // The full path makes a relative name independent of later changes to the current
            // directory and gives the separator search below a directory part.
            m_strFileName = System.IO.Path.GetFullPath(filename);
            m_inputStream = null;

            Int32 separator = m_strFileName.LastIndexOfAny(new char[] { '\\', '/' });
            if (separator >= 0)
            {
                m_strDirName = m_strFileName.Substring(0, separator);
            }
            else
            {
                m_strDirName = System.IO.Path.GetFullPath(".");
            }
            m_listener = new TcpListener(IPAddress.Any, port);
            m_thread = new Thread(new ThreadStart(this.ThreadMain));
            m_clientConnected = new ManualResetEvent(false);
            m_abortSignal = new ManualResetEvent(false);
            m_client = null;
        }

        /// <summary>
        /// GET mode for a stream: "/" returns fileData, and any other path is a file under rootDir.
        /// </summary>
        internal TdbHttpServer(Stream fileData, String rootDir, Int32 port)
        {
            m_bEnableGet = true;
            m_bEnablePost = false;
            m_outputStream = null;
            m_strFileName = GET_INPUTSTREAM;
            m_inputStream = fileData;

            m_strDirName = rootDir;

            m_listener = new TcpListener(IPAddress.Any, port);
            m_thread = new Thread(new ThreadStart(this.ThreadMain));
            m_clientConnected = new ManualResetEvent(false);
            m_abortSignal = new ManualResetEvent(false);
            m_client = null;
        }


        /// <summary>
        /// POST-only mode; GET is refused with 403, and m_strFileName and m_strDirName stay null
        /// because ParseGet is never reached.
        /// </summary>
        internal TdbHttpServer(Stream outputStream, Int32 port)
        {
            m_bEnableGet = false;
            m_bEnablePost = true;
            m_outputStream = outputStream;
            m_listener = new TcpListener(IPAddress.Any, port);
            m_thread = new Thread(new ThreadStart(this.ThreadMain));
            m_clientConnected = new ManualResetEvent(false);
            m_abortSignal = new ManualResetEvent(false);
            m_client = null;
        }


        /// <summary>
        /// Read from the listener's local endpoint, so after Start it reports the port actually
        /// bound, which matters when 0 was passed.
        /// </summary>
        internal int Port
        {
            get
            {
                return ((IPEndPoint)m_listener.LocalEndpoint).Port;
            }
        }

        internal String Host
        {
            get
            {
                String host = null;
                string address = ((IPEndPoint)m_listener.LocalEndpoint).Address.ToString();
                if (address.Equals("0.0.0.0"))
                {
                    address = Dns.GetHostEntry("localhost").HostName;
                }
                foreach (IPAddress ip in Dns.GetHostEntry(address).AddressList)
                {
                    if (ip.AddressFamily.ToString() == "InterNetwork")
                    {
                        host = ip.ToString();
                        break;
                    }
                }
                if (host == null)
                {
                    host = "127.0.0.1";
                }
                return host;
            }
        }

        internal String Url
        {
            get
            {
                return string.Format("http://{0}:{1}", Host, Port);
            }
        }

        internal Stream Stream
        {
            get
            {
                return m_outputStream;
            }
        }

        /// <summary>
        /// The thread was created in the constructor and a Thread can be started only once, so each
        /// instance can be started once; the listener must start before the thread begins
        /// accepting.
        /// </summary>
        internal void Start()
        {
            m_abortSignal.Reset();
            this.m_listener.Start();
            this.m_thread.Start();
        }

        internal bool IsRunning
        {
            get
            {
                return this.m_thread.IsAlive;
            }
        }

        /// <summary>
        /// Only signals; the thread notices between clients, so a request already being handled is
        /// finished before the listener is stopped.
        /// </summary>
        internal void Stop()
        {
            if (IsRunning)
            {
                m_abortSignal.Set();
            }
        }

        /// <summary>
        /// Loops over clients until aborted or timed out; each request runs inside its own try, so
        /// a failing request gets a 500 page and the loop goes on to the next client.
        /// </summary>
        public void ThreadMain()
        {
            WaitHandle[] handles = new WaitHandle[2];

            handles[0] = m_abortSignal;
            handles[1] = m_clientConnected;

            int state;
            String fileName;
            byte[] okHeader = Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\n\r\n");
            byte[] errHeader400 = Encoding.UTF8.GetBytes("HTTP/1.1 400 Bad Request\r\nContent-Type: text/plain\r\n\r\n");
            byte[] errHeader403 = Encoding.UTF8.GetBytes("HTTP/1.1 403 Forbidden\r\nContent-Type: text/plain\r\n\r\n");
            byte[] errHeader404 = Encoding.UTF8.GetBytes("HTTP/1.1 404 Not Found\r\nContent-Type: text/plain\r\n\r\n");
            byte[] errHeader500 = Encoding.UTF8.GetBytes("HTTP/1.1 500 Internal Server Error\r\nContent-Type: text/plain\r\n\r\n");
            try
            {
                while (true)
                {
                    // Reset before each accept so a signal left from the previous client cannot
                    // wake the wait early.
                    this.m_clientConnected.Reset();
                    m_client = null;
                    // wait for a connection
                    m_listener.BeginAcceptTcpClient(new AsyncCallback(DoAcceptTcpClientCallback), this);
                    // WaitAny returns the lowest signaled index, so an abort wins over a
                    // connection that arrives at the same moment; index 1 means a client was
                    // accepted.
                    int index = WaitHandle.WaitAny(handles, this.m_nTimeoutValue);
                    if (WaitHandle.WaitTimeout == index || 0 == index)
                    {
                        this.m_listener.Stop();
                        break;
                    }

                    if (m_client != null)
                    {
                        NetworkStream ns = m_client.GetStream();
                        // State 0 expects the request line, 1 reads POST headers, and any other
                        // value is a final HTTP status while the rest of the header is skipped.
                        state = 0;
                        fileName = null;

                        try
                        {
                            bool bHeaderFinished = false;
                            string line = "";
                            bool bGetReceived = false;
                            bool bPostReceived = false;
                            int nContentLength = 0;


                            while (!bHeaderFinished)
                            {
                                line = ReadLine(ns);

                                switch (state)
                                {
                                    // check initial line
                                    case 0:
                                        // Methods are matched by prefix and case-sensitively; any
                                        // other method, or one disabled for this mode, becomes
                                        // 403.
                                        if (line.StartsWith("GET") && m_bEnableGet)
                                        {
                                            fileName = this.ParseGet(line, out state);
                                            bGetReceived = true;
                                        }
                                        else if (line.StartsWith("POST") && m_bEnablePost)
                                        {
                                            state = 1;
                                            bPostReceived = true;
                                        }
                                        else
                                        {
                                            state = 403;
                                        }
                                        break;

                                    // parse header
                                    case 1:
                                        // The name is matched case-sensitively and its length, 15,
                                        // is cut off before parsing; on success state 200 lets the
                                        // default case skip the remaining headers, and on failure
                                        // state stays 1.
                                        if (line.StartsWith("Content-Length:"))
                                        {
                                            if (Int32.TryParse(line.Substring(15).Trim(), out nContentLength))
                                            {
                                                state = 200;
                                            }
                                        }
                                        else if (line.Length == 0)
                                        {
                                            // A POST whose header has no usable Content-Length
                                            // ends with length 0, which makes the body loop read
                                            // until the trailer marker or the end of the stream.
                                            state = 200;
                                            nContentLength = 0;
                                            bHeaderFinished = true;
                                        }
                                        break;

                                    default:
                                        // A null line at the end of the stream throws here or in
                                        // the StartsWith calls above, so a header cut short ends
                                        // in the exception handler.
                                        if (line.Length == 0)
                                        {
                                            bHeaderFinished = true;
                                        }
                                        break;
                                }
                            }

                            if (bGetReceived)
                            {
                                if (state == 200)
                                {
                                    if ((fileName == null) || (fileName.Length == 0))
                                    {
                                        state = 500;
                                    }
                                }
                                // Runs even after a 404 or 400 from ParseGet, so any name holding
                                // a ".." segment is answered with 403; for example "GET /../x
                                // HTTP/1.1" gives 403.
                                if (fileName.StartsWith("..") || fileName.Contains("../") || fileName.Contains(".." + Path.DirectorySeparatorChar))
                                {
                                    state = 403;
                                }
                            }
                            switch (state)
                            {
                                // end of header found. start sending the file.
                                case 200:
                                    if (bGetReceived)
                                    {
                                        this.SendFile(fileName, ns);
                                    }
                                    else if (bPostReceived)
                                    {
                                        // The header has been read; from here bHeaderFinished marks the trailer.
                                        bHeaderFinished = false;
                                        // The five extra bytes leave room for the bytes held back
                                        // from the previous read, which the next read appends
                                        // after at offset nKept.
                                        byte[] buf = new byte[8192 + 5];
                                        int nRead;
                                        int nKept = 0;
                                        int nTotal = 0;

                                        // With a Content-Length the loop stops once that many
                                        // bytes are counted and the trailer is not looked for;
                                        // without one, only the six-byte trailer or the end of the
                                        // stream stops it.
                                        while (!bHeaderFinished && ((nContentLength == 0) || (nTotal < nContentLength)) && (nRead = ns.Read(buf, nKept, 8192)) > 0)
                                        {
                                            nTotal += nRead;
                                            // From here nRead counts the kept bytes plus the new
                                            // ones, so the trailer test and the write cover both.
                                            nRead += nKept;
                                            // For example, if a read ends with four trailer bytes,
                                            // the held-back five include them, and a next read of
                                            // two bytes makes nRead 7 with the whole marker in the
                                            // last six.
                                            if ((nRead >= 6) && (nContentLength == 0) && (Encoding.ASCII.GetString(buf, nRead - 6, 6).Equals("HoXXoH")))
                                            {
                                                nRead -= 6;
                                                bHeaderFinished = true;
                                            }
                                            // The last bytes wait for the next read: the trailer may fall across two reads.
                                            nKept = bHeaderFinished ? 0 : Math.Min(nRead, 5);
                                            this.m_outputStream.Write(buf, 0, nRead - nKept);
                                            Array.Copy(buf, nRead - nKept, buf, 0, nKept);
                                        }
                                        // Flushes the bytes still held back when the loop ended by
                                        // length or end of stream; after a found trailer nKept is
                                        // 0 and nothing is written.
                                        this.m_outputStream.Write(buf, 0, nKept);

                                        // The 200 goes out only after the whole body has been
                                        // copied, so the client learns of success only once the
                                        // data is in the output stream.
                                        ns.Write(okHeader, 0, okHeader.Length);
                                    }
                                    else
                                    {
                                        ns.Write(errHeader500, 0, errHeader500.Length);
                                    }
                                    break;

                                // error handling
                                case 400:
                                    ns.Write(errHeader400, 0, errHeader400.Length);
                                    break;

                                case 403:
                                    ns.Write(errHeader403, 0, errHeader403.Length);
                                    break;

                                case 404:
                                    ns.Write(errHeader404, 0, errHeader404.Length);
                                    break;

                                default:
                                    ns.Write(errHeader500, 0, errHeader500.Length);
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // The body carries the exception message and stack trace, with a
                            // Content-Length so the client knows where it ends.
                            string strResponse = String.Format("<HTML><H1>{0}</H1>\r\n<PRE>{1}</PRE></HTML>", ex.Message, ex.StackTrace);
                            byte[] strContent = Encoding.UTF8.GetBytes(strResponse);
                            string strError = String.Format("HTTP/1.1 500 Internal Server Error\r\nContent-Type: text/html\r\nContent-Length: {0}\r\n\r\n", strContent.Length);
                            byte[] errorResponse = Encoding.UTF8.GetBytes(strError);

                            try
                            {
                                ns.Write(errorResponse, 0, errorResponse.Length);
                                ns.Write(strContent, 0, strContent.Length);
                            }
                            catch (IOException)
                            {
                                // The client has gone; the server goes on with the next one.
                            }
                        }

                        // Close with a timeout gives queued response bytes up to 5000 ms to be
                        // sent before the socket closes.
                        ns.Close(5000);
                        ns = null;

                        m_client.Close();
                        m_client = null;
                        // wait for the stream to be closed successfully
                        Thread.Sleep(1);
                    }
                }
            }
            catch (Exception)
            {
                // Reached on errors outside the per-request handler, such as a failing accept; it
                // releases the client and listener and the thread ends.
                try
                {
                    if (m_client != null)
                    {
                        m_client.Close();
                    }
                    m_listener.Stop();
                }
                catch (Exception)
                {
                }
            }
        }

        // Reads one header line byte by byte, so a posted body stays unread in the stream.
        private static String ReadLine(Stream ns)
        {
            StringBuilder line = new StringBuilder();
            int b;
            while ((b = ns.ReadByte()) >= 0 && b != 10)
            {
                if (b != 13) line.Append((char)b);
            }
            // Carriage returns are dropped and a line feed ends the line, so "a\r\n" gives "a";
            // null signals a stream that ended before any byte of a new line.
            return (b < 0 && line.Length == 0) ? null : line.ToString();
        }

        /// <summary>
        /// Maps the request line to a path and sets state to 200, 400 or 404; the path is
        /// everything between "GET " and the next space.
        /// </summary>
        private String ParseGet(String line, out Int32 state)
        {
            String fileName = "";
            state = 200;
            if (line.StartsWith("GET / "))
            {
                fileName = m_strFileName;
            }
            else
            {
                Int32 pathEnd = line.IndexOf(' ', 4);
                if (pathEnd < 0)
                {
                    state = 400;
                    fileName = "";
                }
                else
                {
                    // The path keeps its leading slash, so "GET /a/b.txt HTTP/1.1" becomes the
                    // root directory plus "/a/b.txt" with slashes turned into the platform
                    // separator.
                    fileName = m_strDirName + line.Substring(4, pathEnd - 4).Replace('/', Path.DirectorySeparatorChar);
                }
            }
            // The stream marker is exempt because it names no file; any other path must exist now,
            // or the answer is 404.
            if (!fileName.Equals(GET_INPUTSTREAM) && !File.Exists(fileName))
            {
                state = 404;
            }
            return fileName;
        }

        /// <summary>
        /// Writes a 200 header with the exact length, then the data; the body always has exactly
        /// that many bytes, cut short or padded, so the header stays true.
        /// </summary>
        private void SendFile(String strRequestedFile, NetworkStream ns)
        {
            Int64 nFileLength;
            Int32 nReaden;
            int nTotal;
            bool ownsStream = false;

            if ((m_inputStream != null) && (strRequestedFile.Equals(GET_INPUTSTREAM)))
            {
                // Measures a seekable stream by seeking to its end, then rewinds it, so each
                // request sends the whole stream from its start.
                if (m_inputStream.CanSeek)
                {
                    m_inputStream.Seek(0, SeekOrigin.End);
                    nFileLength = m_inputStream.Position;
                    m_inputStream.Seek(0, SeekOrigin.Begin);
                }
                else
                {
                    // copy data of non seekable stream into a memory stream
                    Stream copy = new MemoryStream();
                    Byte[] buf1 = new Byte[1024];
                    nTotal = 0;

                    while ((nReaden = m_inputStream.Read(buf1, 0, buf1.Length)) > 0)
                    {
                        copy.Write(buf1, 0, nReaden);
                        nTotal += nReaden;
                    }
                    copy.Seek(0, SeekOrigin.Begin);

                    nFileLength = nTotal;
                    // The copy replaces the input for good, because the original cannot be rewound
                    // for a second request.
                    m_inputStream = copy;
                    ownsStream = true;
                }
            }
            else
            {
                FileInfo fileInfo = new FileInfo(strRequestedFile);
                // get file size as basis for data length
                nFileLength = fileInfo.Length;
            }

            String strResponse = String.Format("HTTP/1.1 200 OK\r\nContent-Type: application/octet-stream\r\nContent-Length: {0}\r\n\r\n", nFileLength);
            Byte[] response = Encoding.UTF8.GetBytes(strResponse);
            ns.Write(response, 0, response.Length);
            Stream fs;
            if (m_inputStream == null || !strRequestedFile.Equals(GET_INPUTSTREAM))
            {
                fs = new FileStream(strRequestedFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                ownsStream = true;
            }
            else
            {
                fs = m_inputStream;
            }

            Byte[] buf = new Byte[8192];
            nTotal = 0;
            try
            {
                while ((nReaden = fs.Read(buf, 0, 8192)) > 0)
                {
                    // If the file grew after its length was taken, the read is trimmed; for
                    // example a length of 10000 sends 8192 and then 1808 bytes, and later reads
                    // send nothing until end of file.
                    if (nFileLength < (nTotal + nReaden))
                    {
                        nReaden = (int)(nFileLength - nTotal);
                    }
                    if (nReaden > 0)
                    {
                        ns.Write(buf, 0, nReaden);
                        nTotal += nReaden;
                    }
                }

                for (; nTotal < nFileLength; nTotal++)
                {
                    // file was deleted meanwhile, pad the missing rest with spaces to achieve correct header length
                    ns.WriteByte(32);
                }
            }
            finally
            {
                // The copy of a non-seekable input stays open: it is sent again on the next request.
                if (ownsStream && fs != null && fs != m_inputStream)
                {
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// Static so it can be passed as an AsyncCallback; the server instance comes back through
        /// AsyncState, which BeginAcceptTcpClient set to this.
        /// </summary>
        public static void DoAcceptTcpClientCallback(IAsyncResult ar)
        {
            TdbHttpServer srv = (TdbHttpServer)ar.AsyncState;
            try
            {
                srv.m_client = srv.m_listener.EndAcceptTcpClient(ar);
            }
            catch (Exception e) when (e is ObjectDisposedException || e is SocketException)
            {
                // Stop() stopped the listener while an accept was pending.
                return;
            }
            // Set only after m_client is stored, so ThreadMain sees the new client when its wait
            // returns index 1.
            srv.m_clientConnected.Set();
        }

    }
}
