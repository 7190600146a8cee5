using System;

namespace TelraNo.Trip.Obsaria
{
  /// <summary>
  /// Raised by the library for client faults (negative codes) and for errors that the server
  /// reports (its own positive message codes).
  /// </summary>
  /// <remarks>
  /// Derives from Exception, not SystemException: the web transport wraps SystemExceptions as
  /// transport failures (-2) and must let this one through.
  /// </remarks>
  [CLSCompliant(true)]
  public class TdbException : Exception
  {
    /// <summary>Code of an argument that is out of range or invalid.</summary>
    public const int ITX_INVALID_ARGUMENT = TdbError.INVALID_ARGUMENT;

    private int m_code;

    public TdbException(int code)
      : base(TdbError.Describe(code))
    {
      m_code = code;
    }

    public TdbException(int code, string message)
      : base(message)
    {
      m_code = code;
    }

    public TdbException(int code, string message, string detail)
      : base((message ?? TdbError.Describe(code)) + ": " + detail)
    {
      m_code = code;
    }

    public TdbException(int code, Exception inner)
      : base(TdbError.Describe(code) + ": " + inner.Message, inner)
    {
      m_code = code;
    }

    public TdbException(string message)
      : base(message)
    {
      m_code = TdbError.GENERAL_ERROR;
    }

    /// <summary>
    /// The error code: negative for client faults, the server's message code otherwise.
    /// </summary>
    public int Code
    {
      get { return m_code; }
    }
  }
}
