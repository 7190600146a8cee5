/*
 * Lists the command kinds as fixed codes from zero to six, so an unset value of this enum reads as
 * Misc.
 */
using System;

namespace TelraNo.Trip.Obsaria.Ccl
{
  /// <remarks>
  /// <seealso cref='TdbCclCommand.CommandType'/>
  /// <seealso cref='TdbCclCommand'/>
  /// </remarks>
  [CLSCompliant(true)]
  public enum TdbCclCommandType
  {
    Misc = 0,
    HistoryUpdate = 1,
    HistoryReplace = 2,
    TermList = 3,
    TermTree = 4,
    Output = 5,
    Abort = 6
  }
}
