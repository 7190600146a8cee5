using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

using TelraNo.Trip.Obsaria.Session;

namespace TelraNo.Trip.Obsaria.Comms
{
  /// <summary>
  /// Host interface through the kernel library loaded in-process. Each request goes to
  /// TdbXmlApi as NUL-terminated UTF-8 and the reply is handed back with TdbXmlRelease. The
  /// binding is xpi.dll where it loads, tripxpi.dll otherwise.
  /// </summary>
  internal class LocalConnection : TdbHostInterface
  {
    private LocalXPIver m_xpiVer = LocalXPIver.Unknown;
    private int[] m_kernelVersion = new int[4];
    private TdbNotificationSink m_sink;

    public TdbInterfaceType InterfaceType
    {
      get { return TdbInterfaceType.LOCAL; }
    }

    public bool IsConnected
    {
      get { return m_xpiVer != LocalXPIver.Unknown; }
    }

    /// <summary>
    /// Kept for the session; the kernel's entry points take no notification callback.
    /// </summary>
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
      m_xpiVer = LocalXPIver.Unknown;
    }

    public void Reconnect()
    {
      IntPtr library;
      m_xpiVer = NativeLibrary.TryLoad(LocalXPI.DllName, typeof(LocalXPI).Assembly, null, out library)
        ? LocalXPI.XpiVer : LocalTripXPI.XpiVer;
      if (m_xpiVer == LocalXPI.XpiVer) m_kernelVersion = new InnerXPI().KernelVersion;
    }

    public XmlDocument XmlApi(XmlDocument request)
    {
      if (!IsConnected) Reconnect();
      byte[] text = Encoding.UTF8.GetBytes(request.OuterXml + "\0");
      IntPtr response;
      int rc = m_xpiVer == LocalXPI.XpiVer
        ? LocalXPI.TdbXmlApi(text, out response) : LocalTripXPI.TdbXmlApi(text, out response);
      if (rc != 0) throw new TdbException(TdbError.TRANSPORT_ERROR, "The kernel library failed with " + rc);
      string reply;
      try { reply = Marshal.PtrToStringUTF8(response); }
      finally
      {
        if (m_xpiVer == LocalXPI.XpiVer) LocalXPI.TdbXmlRelease(response);
        else LocalTripXPI.TdbXmlRelease(response);
      }
      XmlDocument doc = new XmlDocument();
      try { doc.LoadXml(reply); }
      catch (XmlException ex) { throw new TdbException(TdbError.MALFORMED_RESPONSE, ex); }
      return doc;
    }
  }
}
