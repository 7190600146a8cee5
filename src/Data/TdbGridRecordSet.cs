namespace TelraNo.Trip.Obsaria.Data
{
	using TdbInterfaceType = TelraNo.Trip.Obsaria.Session.TdbInterfaceType;
	using TdbSession = TelraNo.Trip.Obsaria.Session.TdbSession;

	/// <summary>
	/// A record set read through a grid proxy connection, using the proxy fetch messages.
	/// </summary>
	[global::System.CLSCompliant(true)]
	public class TdbGridRecordSet : TdbRecordSet
	{
		/// <summary>
		/// Initializes a new TdbGridRecordSet within the specified session.
		/// </summary>
		/// <param name="session">session</param>
		/// <exception cref="TdbException">
		/// If the interface type does not equal TdbInterfaceType.GRID.
		/// </exception>
		public TdbGridRecordSet(TdbSession session) : base(session)
		{
			session.validate(TdbInterfaceType.GRID);
			// The session is checked before Reset, so a session of the wrong type throws before
			// any state is prepared.
			Reset();
		}

		/// <summary>
		/// Gets the fetch request. For internal use only.
		/// </summary>
		/// <exclude />
		internal override string FetchRequest
		{
			get
			{
				return "PROXY_FETCH_REQ";
			}
		}

		/// <summary>
		/// Gets the fetch response. For internal use only.
		/// </summary>
		/// <exclude />
		internal override string FetchResponse
		{
			get
			{
				return "PROXY_FETCH_RES";
			}
		}
	}
}
