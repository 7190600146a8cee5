/*
 * Declares a delegate type for a callback that receives one pooled session and returns nothing.
 */
using System;

namespace TelraNo.Trip.Obsaria.Pool
{
  [CLSCompliant(true)]
	public delegate void TdbPoolInitializer(TdbPooledSession session);
}
