/*
 * Defines a contract that maps one untyped object to another untyped object.
 */
using System;

namespace TelraNo.Trip.Obsaria
{

  [CLSCompliant(true)]
  public interface TdbTransformer
  {
    Object Transform( Object obj );
  }

}
