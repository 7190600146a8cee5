namespace TelraNo.Trip.Obsaria.Data
{
	using TdbInterfaceType = TelraNo.Trip.Obsaria.Session.TdbInterfaceType;
	using TdbSession = TelraNo.Trip.Obsaria.Session.TdbSession;

	/// <summary>
	/// A record read through a grid proxy connection; writes and deletes always throw.
	/// </summary>
	[global::System.CLSCompliant(true)]
	public class TdbGridRecord : TdbRecord
	{
		/// <summary>
		/// Initializes a new TdbGridRecord within the specified session.
		/// </summary>
		/// <param name="session">session</param>
		/// <exception cref="TdbException">
		/// If the interface type does not equal TdbInterfaceType.GRID.
		/// </exception>
		public TdbGridRecord(TdbSession session) : base(session)
		{
			this.Session.validate(TdbInterfaceType.GRID);
		}

		/// <summary>
		/// Commits a grid record.
		/// </summary>
		/// <exception cref="TdbException">
		/// If trying to commit a record through a TdbGridRecord instance.
		/// <br>• Error code: -5</br>
		/// </exception>
		public override void Commit()
		{
			// Grid records are read-only, so every commit fails with -5.
			throw new TdbException(TdbError.NOT_ALLOWED);
		}

		/// <summary>
		/// Deletes a grid record.
		/// </summary>
		/// <exception cref="TdbException">
		/// If trying to delete a record through a TdbGridRecord instance.
		/// <br>• Error code: -5</br>
		/// </exception>
		public override void Delete()
		{
			throw new TdbException(TdbError.NOT_ALLOWED);
		}

		/// <summary>
		/// Gets the fetch request. For internal use only.
		/// </summary>
		/// <exclude />
		internal override string FetchRequest
		{
			get
			{
				// Fetches go through the proxy messages instead of the normal fetch messages.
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
