/*
 * Languages use codes from nine to sixteen, with DefaultLanguage as zero, so values one to eight
 * are unnamed.
 */
using System;

namespace TelraNo.Trip.Obsaria
{
  [CLSCompliant(true)]
  public enum TdbLanguage
  {
    DefaultLanguage = 0,
    English = 9,
    Swedish = 10,
    Chinese = 11,
    German = 12,
    French = 13,
    Finnish = 14,
    Norwegian = 15,
    Japanese = 16
  }
}
