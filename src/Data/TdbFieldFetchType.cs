using System;

namespace TelraNo.Trip.Obsaria.Data
{
  /// <summary>
  /// Controls type of data that is returned when fetching a field. <c>EntireValue</c>
  /// returns the value verbatim, while <c>NoValue</c> returns no ONC value at all.
	/// <c>Focus</c> is like EntireValue, but marks up the search word values matched
	/// (<c>?</c> - wildcard value matched, <c>*</c> - base form generalization),
	/// <c>Extract</c> is like NoValue, but returns configured summary fields (e.g. key words).
  /// </summary>
	[CLSCompliant(true)]
  public enum TdbFieldFetchType
  {
		/// <summary>
		/// Values are sent as integers, so keep them explicit and unchanged.
		/// </summary>
		EntireValue = 0,
		NoValue = 1,
		Focus = 2,
		Extract = 3,
		FocusOrExtract = 4,
		Summary	= 5,
		FocusMergeParts = 6,
		ExtractMergeParts = 7,
		FocusOrExtractMergeParts = 8,
		/// <summary>
		/// Depends on the host supporting FormattedValueFields.
		/// </summary>
		FormattedValue = 9,
  }
}
