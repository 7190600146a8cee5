using System;
using System.Collections.Generic;

namespace TelraNo.Trip.Obsaria.Session
{
  /// <summary>
  /// A session object that keeps the messages the server sent with its replies, until the
  /// caller clears them.
  /// </summary>
  [CLSCompliant(true)]
  public class TdbMessageProvider : TdbSessionObject
  {
    private List<string> m_messages = new List<string>();
    private List<int> m_codes = new List<int>();

    internal TdbMessageProvider(TdbSession session, TdbInterfaceType type)
      : base(session, type)
    {
    }

    /// <summary>
    /// Are there messages from the server?
    /// </summary>
    public bool HasMessages
    {
      get { return m_messages.Count > 0; }
    }

    /// <summary>
    /// The message texts, in the order they came.
    /// </summary>
    public IList<string> MessageList
    {
      get { return m_messages.AsReadOnly(); }
    }

    /// <summary>
    /// The message codes, parallel to <see cref="MessageList"/>.
    /// </summary>
    public IList<int> CodeList
    {
      get { return m_codes.AsReadOnly(); }
    }

    public void ClearMessages()
    {
      m_messages.Clear();
      m_codes.Clear();
    }

    internal void addMsg(int code, string text)
    {
      m_codes.Add(code);
      m_messages.Add(text);
    }
  }
}
