/*
 * Holds two fetch options, with Always as the zero default and HitOnly as one.
 */
using System;

namespace TelraNo.Trip.Obsaria.Data
{
	[CLSCompliant(true)]
	public enum TdbFieldFetchOption
	{
		Always = 0,
		HitOnly = 1,
	}
}
