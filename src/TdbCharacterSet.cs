using System;

namespace TelraNo.Trip.Obsaria
{
  /// <summary>
  /// Data character set.
  /// </summary>
  /// <remarks>Applies to data serialization and deserialization.</remarks>
  [CLSCompliant(true)]
  public enum TdbCharacterSet
  {
    /// <summary>UTF8 encoding schema</summary>
    UTF8 = 6,
    /// <summary>ISO 8859-1:1998 character set. Latin characters.</summary>
    ISOLatin1 = 0,
    /// <summary>ISO 8859-2:1998 character set. <BR/> Latin/Slavic.</summary>
    ISOLatin2 = 1,
    /// <summary>ISO 8859-3:1998 character set.<BR/> Latin/Turkish.</summary>
    ISOLatin3 = 2,
    /// <summary><B><I>Unsupported</I></B> Simplified Chinese character set</summary>
    GBK = 3,
    /// <summary><B><I>Unsupported</I></B> Japanese character set</summary>
    EUC = 4,
    /// <summary><B><I>Unsupported</I></B> Japanese character set</summary>
    /// <remarks>
    /// <a href='http://en.wikipedia.org/wiki/Shift_JIS'>http://en.wikipedia.org/wiki/Shift_JIS</a></remarks>
    ShiftJIS = 5,
  }
}
