using System;
using System.IO;
using System.Text;

namespace TelraNo.Trip.Obsaria.Utils
{
  /// <summary>
  /// Base64 codec for binary field data and kernel-window lines. Text is decoded with the
  /// character set the codec was made for (UTF-8 unless a session names another).
  /// </summary>
  internal class Base64
  {
    private readonly TdbBase64Version m_version;
    private readonly Encoding m_text;

    internal Base64(TdbBase64Version version, Encoding text)
    {
      m_version = version;
      m_text = text;
    }

    internal static Base64 getInstance()
    {
      return getInstance(TdbBase64Version.V510);
    }

    internal static Base64 getInstance(TdbBase64Version version)
    {
      return new Base64(version, Encoding.UTF8);
    }

    internal TdbBase64Version Version
    {
      get { return m_version; }
    }

    internal string encode(byte[] data)
    {
      return Convert.ToBase64String(data);
    }

    internal string encode(Stream data)
    {
      MemoryStream buffer = new MemoryStream();
      data.CopyTo(buffer);
      return Convert.ToBase64String(buffer.GetBuffer(), 0, (int)buffer.Length);
    }

    internal byte[] decode(string text)
    {
      return Convert.FromBase64String(text.Trim());
    }

    internal string decodeText(string text)
    {
      return m_text.GetString(decode(text));
    }
  }
}
