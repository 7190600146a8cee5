namespace TelraNo.Trip.Obsaria.Session
{
	/// <summary>
	/// The notification types which the <see cref="TdbSession.NotificationSink"/> can listen to.
	/// </summary>
	public enum TdbNotificationType
	{
		COMFORTER        = 0x1, /** Current Search Comforters */
		GRAPH_ANALYSIS   = 0x2, /** graph analysis notifications */
		/// <summary>
		/// The value is 0x3, both flags set; listeners test each bit on its own.
		/// </summary>
		ALL              = COMFORTER|GRAPH_ANALYSIS
	}
}
