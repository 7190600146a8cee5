using System.Text;

namespace TelraNo.Trip.Obsaria.Utils
{
  /// <summary>
  /// Encoding schema to use during binary note serialization.
  /// </summary>
  internal enum TdbBase64Version : int
  {
    /// <summary>Most likely a zip/gzip encoding.</summary>
    V510 = 0,
    /// <summary>Most likely LZW encoding.</summary>
    V620 = 1,
  }
}
