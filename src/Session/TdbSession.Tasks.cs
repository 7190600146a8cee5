using System.Collections.Generic;
using System.Xml;

using TelraNo.Trip.Obsaria.Utils;

namespace TelraNo.Trip.Obsaria.Session
{
  //--------------------------------------------------------------------
  // Session: the control cache and background-task completions
  //--------------------------------------------------------------------
  public partial class TdbSession
  {
    private TdbControlCacheManager m_controlCache;
    private TdbJobResultSink m_jobResultSink;

    #region Public interface

    /// <summary>
    /// The session's cache of control objects, created empty the first time it is asked for.
    /// </summary>
    public TdbControlCacheManager ControlCacheManager
    {
      get
      {
        if (m_controlCache == null) m_controlCache = new TdbControlCacheManager(this);
        return m_controlCache;
      }
    }

    /// <summary>
    /// Receives the result of every background task the server reports as finished, whatever
    /// transaction the report came with. Null for none.
    /// </summary>
    public TdbJobResultSink JobResultSink
    {
      get { return m_jobResultSink; }
      set { m_jobResultSink = value; }
    }

    #endregion

    #region Internal interface

    //--------------------------------------------------------------------
    // Hands the background-task completions of a reply on and takes them out of it
    //--------------------------------------------------------------------
    //
    //	PARAMS:		root -
    //						Reply root
    //						msg -
    //						Message provider of the transaction; a background task sink
    //						gets the completions
    //
    //--------------------------------------------------------------------
    internal void deliverCompletions(XmlElement root, TdbMessageProvider msg)
    {
      List<XmlElement> completions = new List<XmlElement>();
      foreach (XmlNode node in root.ChildNodes)
        if (node.NodeType == XmlNodeType.Element && node.Name == XpiNames.QueuedMessage)
          completions.Add((XmlElement)node);

      TdbBackgroundTaskSink tasks = msg as TdbBackgroundTaskSink;
      foreach (XmlElement completion in completions)
      {
        root.RemoveChild(completion);
        XmlElement text = completion[XpiNames.QueuedMessageDescription];
        XmlElement file = completion[XpiNames.QueuedMessageFile];
        string message = text != null ? DOMUtils.getField(text) : "";
        string filename = file != null ? DOMUtils.getField(file) : "";
        if (tasks != null)
        {
          tasks.AddCompletion(message, filename);
          tasks.TaskCompleted();
        }
        if (m_jobResultSink == null) continue;
        // A completion without a job id has no status of its own.
        if (completion.HasAttribute(XpiNames.QueuedMessageJobId))
          m_jobResultSink.CompletedJob(new TdbJobResult(
            DOMUtils.getIntegerAttr(completion, XpiNames.QueuedMessageJobId, 0),
            DOMUtils.getIntegerAttr(completion, XpiNames.QueuedMessageStatus, 0),
            DOMUtils.getBooleanAttr(completion, XpiNames.QueuedMessageSuccess, false),
            message, filename));
        else
          m_jobResultSink.CompletedJob(new TdbJobResult(message, filename));
      }
    }

    #endregion
  }
}
