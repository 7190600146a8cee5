using System;
using System.Collections.Generic;
using System.IO;

namespace TelraNo.Trip.Obsaria.Session
{
  /// <summary>
  /// Keeps the data streams of a commit, each under its field name, part id and part name, for
  /// the server to ask for while the INSERT or UPDATE runs (CALLBACK="T" on the FIELD). Streams
  /// under one key (the same field of several records) are handed out in the order they were added.
  /// </summary>
  internal class TdbUploadSink
  {
    private Dictionary<string, Queue<Stream>> m_streams = new Dictionary<string, Queue<Stream>>();

    internal void AddStream(string fieldName, int partId, string partName, Stream data)
    {
      string key = Key(fieldName, partId, partName);
      Queue<Stream> queue;
      if (!m_streams.TryGetValue(key, out queue)) m_streams[key] = queue = new Queue<Stream>();
      queue.Enqueue(data);
    }

    /// <summary>
    /// The first stream kept for the field and part that was not read to its end, or null.
    /// </summary>
    internal Stream GetStream(string fieldName, int partId, string partName)
    {
      Queue<Stream> queue;
      return m_streams.TryGetValue(Key(fieldName, partId, partName), out queue) && queue.Count > 0 ? queue.Peek() : null;
    }

    /// <summary>
    /// Drops the stream <see cref="GetStream"/> gave once it was read to its end, so the next
    /// one under its key is handed out.
    /// </summary>
    internal void EndStream(Stream data)
    {
      foreach (Queue<Stream> queue in m_streams.Values)
        if (queue.Count > 0 && queue.Peek() == data) queue.Dequeue().Dispose();
    }

    private static string Key(string fieldName, int partId, string partName)
    {
      return fieldName.ToUpperInvariant() + "/" + partId + "/" + partName;
    }

    /// <summary>
    /// Drops the streams once the commit that named them is over.
    /// </summary>
    internal void Clear()
    {
      foreach (Queue<Stream> queue in m_streams.Values)
        foreach (Stream s in queue) s.Dispose();
      m_streams.Clear();
    }
  }
}
