using System;
using System.Collections.Generic;
using System.IO;

namespace TelraNo.Trip.Obsaria.Session
{
  /// <summary>
  /// Keeps the data streams of a commit, each under its field name, part id and part name, for
  /// the server to ask for while the INSERT or UPDATE runs (CALLBACK="T" on the FIELD).
  /// </summary>
  internal class TdbUploadSink
  {
    private Dictionary<string, Stream> m_streams = new Dictionary<string, Stream>();

    internal void AddStream(string fieldName, int partId, string partName, Stream data)
    {
      string key = Key(fieldName, partId, partName);
      Stream old;
      if (m_streams.TryGetValue(key, out old)) old.Dispose();
      m_streams[key] = data;
    }

    /// <summary>
    /// The stream kept for the field and part, or null.
    /// </summary>
    internal Stream GetStream(string fieldName, int partId, string partName)
    {
      Stream data;
      return m_streams.TryGetValue(Key(fieldName, partId, partName), out data) ? data : null;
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
      foreach (Stream s in m_streams.Values) s.Dispose();
      m_streams.Clear();
    }
  }
}
