using System;
using System.Xml;

using TelraNo.Trip.Obsaria.Graph;
using TelraNo.Trip.Obsaria.Utils;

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

    /// <summary>A graph comforter's PATH_LISTs (working or result paths) for the public overload.</summary>
    internal virtual bool OnGraphComforter(XmlNodeList graphLists)
    {
      TdbGraphNotification detail = new TdbGraphNotification();
      foreach (XmlNode list in graphLists)
      {
        if (list.Name != XpiNames.GraphPathList) continue;
        TdbGraphPathSink paths = new TdbGraphPathSink(m_session);
        DOMUtils.sinkChildren(list, paths, null);
        if (DOMUtils.getStringAttr(list, XpiNames.GraphPathListType) == XpiNames.GraphPathResultList)
        {
          detail.ResultPaths = paths.Paths;
          detail.TotalResultCount = paths.TotalCount;
        }
        else
        {
          detail.WorkingPaths = paths.Paths;
          detail.TotalWorkingCount = paths.TotalCount;
        }
      }
      return OnGraphComforter(detail);
    }

    public virtual bool OnGraphComforter(TdbGraphNotification notificationDetail)
    {
      return true;
    }
  }
}
