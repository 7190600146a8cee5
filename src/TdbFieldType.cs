using System;

namespace TelraNo.Trip.Obsaria
{
  /// <summary>
  /// Data field types.
  /// </summary>
  [CLSCompliant(true)]
  public enum TdbFieldType : int
  {
    /// <summary>
    /// The field does not exist.
    /// </summary>
    UnknownField = 0,
    /// <summary>
    /// A freetext field.
    /// </summary>
    TextField = 1,
    /// <summary>
    /// A field containing words that could be interpreted as a phrase.
    /// </summary>
    PhraseField = 3,
    /// <summary>
    /// A field containing a (<c>Int64</c>) integer
    /// </summary>
    IntegerField = 9,
    /// <summary>
    /// A field containing a floating-point value.
    /// </summary>
    NumberField = 10,
    /// <summary>
    /// A field containing a date value. May be subject to Y2K+ considerations.
    /// </summary>
    DateField = 11,
    /// <summary>
    /// A field containing a time value.
    /// </summary>
    TimeField = 12,
    /// <summary>
    /// A field containing a single char string value.
    /// </summary>
    StringField = 14
  }
}
