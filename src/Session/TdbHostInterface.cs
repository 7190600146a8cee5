using System;
using System.Xml;


namespace TelraNo.Trip.Obsaria.Session
{
  /// <summary>
  /// Raw XML transport to a host; sessions build on XmlApi.
  /// </summary>
  [CLSCompliant(true)]
  public interface TdbHostInterface
  {
    /// <summary>
    /// Send a (well-formed) XML request to the host interface, return the response from the host
    /// </summary>
    /// <remarks>
    /// Raw I/O with the host - no preconditions or post processing. No need to
    /// be connected (using <see cref="Reconnect" />) when XmlApi is called.
    /// (Might as well be called non-virtual, but building a thin veneer of exceptions without
    /// a delicate stranding patch in between the single points of Send() and Receive() in the
    /// plumbing would bloat this into a monster wrap method, I think.)
    /// </remarks>
    /// <param name="request">
    /// XML request
    /// </param>
    /// <returns>
    /// XML response from host
    /// </returns>
    XmlDocument XmlApi(XmlDocument request);


    /// <summary>
    /// Holds one concrete flag from TdbInterfaceType.
    /// </summary>
    TdbInterfaceType InterfaceType { get; }

    bool IsConnected { get; }

    TdbNotificationSink NotificationSink { get; set; }

    /// <summary>
    /// Stays meaningful only after Reconnect has fetched the host info.
    /// </summary>
    int[] KernelVersion { get; }

    /// <summary>
    /// Disconnect from the host.
    /// </summary>
    void Close();

    /// <summary>
    /// Connect to the host.
    /// </summary>
    /// <remarks>
    /// Connect to the host. Get host info (host name, host flags, kernel version,
    /// and product version). Get and translate local error messages (based on locale).
    /// </remarks>
    void Reconnect();
  }
}
