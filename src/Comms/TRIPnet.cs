using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

using TelraNo.Trip.Obsaria.Session;
using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Comms
{
  /// <summary>
  /// Host interface over TCP. Every message is a frame: four bytes of length, little-endian,
  /// then the UTF-8 XML. On connect the client sends a HOST element (address, port, INI file,
  /// timeout) and the server answers with its version. An encrypted connection then hands the
  /// server a fresh AES key, sealed with the RSA key the server sent, and every later frame
  /// holds the message in <see cref="AesCrypt"/>'s chunk format.
  /// </summary>
  internal class TRIPnet : TdbHostInterface
  {
    private string m_server;
    private int m_port;
    private string m_inifile;
    private int m_timeout;
    private bool m_encrypt;
    private int m_keepaliveTime;
    private int m_keepaliveInterval;

    private TcpClient m_client;
    private Stream m_stream;
    private SessionCrypt m_crypt;
    private int[] m_kernelVersion = new int[4];
    private TdbNotificationSink m_sink;

    public TRIPnet(string server, int port)
      : this(server, port, null, 0, false, 0, 0) { }

    public TRIPnet(string server, int port, bool encrypt)
      : this(server, port, null, 0, encrypt, 0, 0) { }

    public TRIPnet(string server, int port, string inifile, int timeout)
      : this(server, port, inifile, timeout, false, 0, 0) { }

    public TRIPnet(string server, int port, string inifile, int timeout, bool encrypt)
      : this(server, port, inifile, timeout, encrypt, 0, 0) { }

    //--------------------------------------------------------------------
    // Constructor
    //--------------------------------------------------------------------
    //
    //	PARAMS:		server, port -
    //						Where the server listens
    //						inifile -
    //						INI file the server reads for this connection
    //						timeout -
    //						Seconds to wait for the connection and for each reply; 0 waits on
    //						encrypt -
    //						Encrypt every message
    //						keepaliveTime, keepaliveInterval -
    //						TCP keep-alive idle time and probe interval in seconds; 0 leaves
    //						keep-alive off
    //
    //--------------------------------------------------------------------
    public TRIPnet(string server, int port, string inifile, int timeout, bool encrypt,
      int keepaliveTime, int keepaliveInterval)
    {
      m_server = server;
      m_port = port;
      m_inifile = inifile;
      m_timeout = timeout;
      m_encrypt = encrypt;
      m_keepaliveTime = keepaliveTime;
      m_keepaliveInterval = keepaliveInterval;
    }

    public TdbInterfaceType InterfaceType
    {
      get { return TdbInterfaceType.NET; }
    }

    public bool IsConnected
    {
      get { return m_client != null && m_client.Connected; }
    }

    public TdbNotificationSink NotificationSink
    {
      get { return m_sink; }
      set { m_sink = value; }
    }

    public int[] KernelVersion
    {
      get { return m_kernelVersion; }
    }

    public void Close()
    {
      if (m_client != null) m_client.Close();
      m_client = null;
      m_stream = null;
      m_crypt = null;
    }

    public void Reconnect()
    {
      Close();
      try
      {
        TcpClient client = new TcpClient();
        if (m_timeout > 0)
        {
          if (!client.ConnectAsync(m_server, m_port).Wait(m_timeout * 1000))
          {
            client.Close();
            throw new TdbException(TdbError.TIMEOUT, "Connecting to " + m_server + ":" + m_port + " timed out.");
          }
          client.ReceiveTimeout = m_timeout * 1000;
          client.SendTimeout = m_timeout * 1000;
        }
        else
        {
          client.Connect(m_server, m_port);
        }
        client.NoDelay = true;
        if (m_keepaliveTime > 0)
        {
          Socket socket = client.Client;
          socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
          socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.TcpKeepAliveTime, m_keepaliveTime);
          if (m_keepaliveInterval > 0)
            socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.TcpKeepAliveInterval, m_keepaliveInterval);
        }
        m_client = client;
        m_stream = client.GetStream();

        XmlDocument hello = DOMUtils.createRequest(null, XpiNames.ProxyHost);
        XmlElement host = hello.DocumentElement;
        host.SetAttribute(XpiNames.ProxyHostAddress, m_server);
        DOMUtils.setIntegerAttr(host, XpiNames.ProxyHostPort, m_port);
        if (m_inifile != null && m_inifile.Length > 0) host.SetAttribute(XpiNames.ProxyHostIniFile, m_inifile);
        DOMUtils.setIntegerAttr(host, XpiNames.ProxyHostTimeout, m_timeout);
        if (m_encrypt) host.SetAttribute(XpiNames.EncryptionVersion, XpiNames.EncryptVersion806);
        writeFrame(Encoding.UTF8.GetBytes(hello.OuterXml));
        XmlElement info = parse(readFrame()).DocumentElement;

        string[] version = (DOMUtils.getStringAttr(info, XpiNames.SessionVersion) ?? "").Split('.');
        for (int i = 0; i < m_kernelVersion.Length; i++)
          m_kernelVersion[i] = i < version.Length ? parseInt(version[i]) : 0;

        if (m_encrypt)
        {
          string publicKey = DOMUtils.getStringAttr(info, XpiNames.Encrypted);
          if (publicKey == null) throw new TdbException(TdbError.UNSUPPORTED, "The server does not encrypt connections.");
          AesCrypt crypt = new AesCrypt();
          using (RSA rsa = RSA.Create())
          {
            rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out _);
            writeFrame(rsa.Encrypt(crypt.Key, RSAEncryptionPadding.OaepSHA256));
          }
          m_crypt = crypt;
        }
      }
      catch (SocketException ex)
      {
        Close();
        throw new TdbException(TdbError.TRANSPORT_ERROR, ex);
      }
      catch (IOException ex)
      {
        Close();
        throw new TdbException(TdbError.TRANSPORT_ERROR, ex);
      }
    }

    public XmlDocument XmlApi(XmlDocument request)
    {
      if (!IsConnected) Reconnect();
      try
      {
        writeMessage(request);
        XmlDocument reply = readMessage();
        // The server's notifications come before the reply, each answered over the same connection.
        while (reply.DocumentElement != null && reply.DocumentElement.Name == XpiNames.Notification)
        {
          writeMessage(notify(reply.DocumentElement));
          reply = readMessage();
        }
        return reply;
      }
      catch (IOException ex)
      {
        Close();
        throw new TdbException(TdbError.TRANSPORT_ERROR, ex);
      }
      catch (SocketException ex)
      {
        Close();
        throw new TdbException(TdbError.TRANSPORT_ERROR, ex);
      }
    }

    #region Implementation

    private static int parseInt(string text)
    {
      int value;
      return int.TryParse(text, out value) ? value : 0;
    }

    private void writeMessage(XmlDocument message)
    {
      byte[] data = Encoding.UTF8.GetBytes(message.OuterXml);
      writeFrame(m_crypt != null ? m_crypt.Encrypt(data, 0, data.Length) : data);
    }

    private XmlDocument readMessage()
    {
      byte[] data = readFrame();
      return parse(m_crypt != null ? decrypt(data) : data);
    }

    /// <summary>
    /// Answers one NOTIFY through the notification sink: CONTINUE, or BREAK where the sink breaks
    /// off; GET_FIELD_DATA with a block of the upload (<see cref="fieldData"/>). Without a sink the call goes on.
    /// </summary>
    private XmlDocument notify(XmlElement notification)
    {
      bool goOn = true;
      if (m_sink != null)
        switch (DOMUtils.getStringAttr(notification, XpiNames.Type))
        {
          case XpiNames.NotificationTypeSearchComforter:
            goOn = m_sink.OnSearchComforter(notification.InnerText);
            break;
          case XpiNames.NotificationTypeSortComforter:
            goOn = m_sink.OnSortComforter(notification.InnerText);
            break;
          case XpiNames.NotificationTypeGraphComforter:
            goOn = m_sink.OnGraphComforter(notification.ChildNodes);
            break;
          case XpiNames.NotificationTypeGetFieldData:
            return fieldData(notification);
        }
      XmlDocument answer = DOMUtils.createRequest(null, XpiNames.NotificationResponse);
      answer.DocumentElement.InnerText = goOn ? XpiNames.NotificationResponseContinue : XpiNames.NotificationResponseBreak;
      return answer;
    }

    /// <summary>
    /// Answers GET_FIELD_DATA with the next block (BLOCK_SIZE bytes at most) of the stream the
    /// session's upload sink keeps for the field and part; MORE="F" with the last, after which the
    /// sink hands out the key's next stream. BREAK when the sink keeps none.
    /// </summary>
    private XmlDocument fieldData(XmlElement notification)
    {
      XmlDocument answer = DOMUtils.createRequest(null, XpiNames.NotificationResponse);
      Stream data = m_sink.Session.UploadSink.GetStream(DOMUtils.getStringAttr(notification, XpiNames.Name) ?? "",
        DOMUtils.getIntegerAttr(notification, XpiNames.NotificationPartId, 0),
        DOMUtils.getStringAttr(notification, XpiNames.NotificationPartName) ?? "");
      if (data == null)
      {
        answer.DocumentElement.InnerText = XpiNames.NotificationResponseBreak;
        return answer;
      }
      int size = DOMUtils.getIntegerAttr(notification, XpiNames.StreamBlockSize, 2048000), done = 0, n;
      byte[] block = new byte[size];
      while (done < size && (n = data.Read(block, done, size - done)) > 0) done += n;
      Array.Resize(ref block, done);
      XmlElement el = DOMUtils.appendField(answer.DocumentElement, XpiNames.StreamBlock, m_sink.Session.Base64.encode(block));
      DOMUtils.setBooleanAttr(el, XpiNames.StreamMoreBlocks, done == size);
      if (done < size) m_sink.Session.UploadSink.EndStream(data);
      return answer;
    }

    private static XmlDocument parse(byte[] data)
    {
      XmlDocument doc = new XmlDocument();
      try { doc.Load(new MemoryStream(data)); }
      catch (XmlException ex) { throw new TdbException(TdbError.MALFORMED_RESPONSE, ex); }
      return doc;
    }

    private void writeFrame(byte[] data)
    {
      byte[] frame = new byte[data.Length + 4];
      frame[0] = (byte)data.Length;
      frame[1] = (byte)(data.Length >> 8);
      frame[2] = (byte)(data.Length >> 16);
      frame[3] = (byte)(data.Length >> 24);
      Array.Copy(data, 0, frame, 4, data.Length);
      m_stream.Write(frame, 0, frame.Length);
      m_stream.Flush();
    }

    private byte[] readFrame()
    {
      byte[] head = readFully(4);
      int length = head[0] | (head[1] << 8) | (head[2] << 16) | (head[3] << 24);
      if (length < 0) throw new TdbException(TdbError.MALFORMED_RESPONSE, "Bad frame length " + length);
      return readFully(length);
    }

    private byte[] readFully(int length)
    {
      byte[] data = new byte[length];
      int done = 0;
      while (done < length)
      {
        int n = m_stream.Read(data, done, length - done);
        if (n <= 0) throw new IOException("The server closed the connection.");
        done += n;
      }
      return data;
    }

    /// <summary>
    /// Undoes <see cref="AesCrypt.Encrypt"/>: the IV, the chunk count, then per chunk its cipher
    /// and plain lengths and the cipher text.
    /// </summary>
    private byte[] decrypt(byte[] data)
    {
      byte[] iv = new byte[16];
      Array.Copy(data, iv, 16);
      m_crypt.IV = iv;
      int count = data[16] | (data[17] << 8) | (data[18] << 16) | (data[19] << 24);
      MemoryStream plain = new MemoryStream();
      int pos = 20;
      for (int i = 0; i < count; i++)
      {
        int cipherLength = data[pos] | (data[pos + 1] << 8);
        byte[] chunk = m_crypt.Decrypt(data, pos + 4, cipherLength);
        plain.Write(chunk, 0, chunk.Length);
        pos += 4 + cipherLength;
      }
      return plain.ToArray();
    }

    #endregion
  }
}
