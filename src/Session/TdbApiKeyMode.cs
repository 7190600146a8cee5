namespace TelraNo.Trip.Obsaria.Session
{
	/// <summary>
	/// How the API key should be used during requests.
	/// </summary>
	public enum TdbApiKeyMode
	{
		/// <summary>API key used only when there is no user</summary>
		No,
		/// <summary>Refresh auth tokens (servlet side option)</summary>
		Refresh,
		/// <summary>Auth tokens using the API key for request preauth (servlet side option)</summary>
		Tokens,
		/// <summary>API key always used</summary>
		Always
	}
}
