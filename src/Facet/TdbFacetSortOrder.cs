namespace TelraNo.Trip.Obsaria.Facet
{
	/// <summary>
	/// The order to use when sorting returned tabulations. 'frequency' is here measured as the number of (added) items
	/// in the tabulation term-entry data.
	/// </summary>
	public enum TdbFacetSortOrder
	{
		/// <summary>
		/// Zero keeps the server's own order; explicit values keep the ordering of members free.
		/// </summary>
		Default = 0,
		FrequencyAscending = 1,
		FrequencyDescending = 2,
		ValueAscending = 3,
		ValueDescending = 4,
	}
}
