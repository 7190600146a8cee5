using System.Text;

namespace TelraNo.Trip.Obsaria.Utils
{
  /// <summary>
  /// Turns a secret, such as a database encryption key, into the text that travels in a
  /// request. The session's transport protects it on the way (TRIPnet with encryption).
  /// </summary>
  internal class StringCodec
  {
    private readonly Encoding m_encoding;

    internal StringCodec(Encoding encoding)
    {
      m_encoding = encoding;
    }

    internal string encrypt(Base64 b64, string plain)
    {
      return b64.encode(m_encoding.GetBytes(plain ?? ""));
    }
  }
}
