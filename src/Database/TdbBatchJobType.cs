/*
 * Batch job kinds count up from INDEX at one, so LOAD_REINDEX is five and zero names no member.
 */
using System;

namespace TelraNo.Trip.Obsaria.Database
{
  [CLSCompliant(true)]
  public enum TdbBatchJobType
  {
    INDEX = 1,
    REINDEX,
    LOAD,
    LOAD_INDEX,
    LOAD_REINDEX
  }
}
