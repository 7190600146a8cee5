using System;
using System.Xml;

using TelraNo.Trip.Obsaria.Graph;

namespace TelraNo.Trip.Obsaria.Session
{
  /// <summary>
  /// Receives the server's progress notifications during a call. Each handler returns true to
  /// let the call go on and false to break it off. Subclass it and set it as the session's
  /// <see cref="TdbSession.NotificationSink"/>.
  /// </summary>
  [CLSCompliant(true)]
  public class TdbNotificationSink
  {
    private TdbSession m_session;

    public TdbNotificationSink(TdbSession session)
    {
      m_session = session;
    }

    /// <summary>
    /// The session the sink listens on.
    /// </summary>
    public TdbSession Session
    {
      get { return m_session; }
    }

    /// <summary>
    /// Asks the running call to stop at its next notification.
    /// </summary>
    public virtual void Cancel()
    {
    }

    public virtual bool OnSearchComforter(string msg)
    {
      return true;
    }

    public virtual bool OnSortComforter(string msg)
    {
      return true;
    }

    internal virtual bool OnGraphComforter(XmlNodeList graphLists)
    {
      return true;
    }

    public virtual bool OnGraphComforter(TdbGraphNotification notificationDetail)
    {
      return true;
    }
  }
}
