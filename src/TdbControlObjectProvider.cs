/*
 * Defines a contract for any type that exposes a TdbControlObject through a read-only property.
 */
using System;

namespace TelraNo.Trip.Obsaria
{
  [CLSCompliant(true)]
  public interface TdbControlObjectProvider
  {
    TdbControlObject ControlObject { get; }
  }
}
