using System;
using System.Collections.Generic;

namespace TelraNo.Trip.Obsaria.Utils
{
  /// <summary>
  /// Two-way map between the names the server uses and their numbers. An unknown name gives 0
  /// and an unknown number an empty name.
  /// </summary>
  internal class NameTypeMap
  {
    private Dictionary<string, int> m_types = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
    private Dictionary<int, string> m_names = new Dictionary<int, string>();

    public void Add(string name, int type)
    {
      m_types[name] = type;
      m_names[type] = name;
    }

    public int this[string name]
    {
      get
      {
        int type;
        return name != null && m_types.TryGetValue(name, out type) ? type : 0;
      }
    }

    public string this[int type]
    {
      get
      {
        string name;
        return m_names.TryGetValue(type, out name) ? name : "";
      }
    }
  }
}
