/*
 * Defines the negative error codes the client raises and turns any code into the message text that
 * TdbException uses. Describe picks a fixed text for each client code it has a case for. Any other
 * value falls through to "Error " followed by the number, which covers the server's positive
 * message codes and GENERAL_ERROR.
 */
using System;

namespace TelraNo.Trip.Obsaria
{
  /// <summary>
  /// Client error codes that the library raises in a <see cref="TdbException"/>. Codes the
  /// server reports are its own positive message numbers.
  /// </summary>
  [CLSCompliant(true)]
  public static class TdbError
  {
    public const int INTERNAL_ERROR = -1;
    public const int TRANSPORT_ERROR = -2;
    public const int UNEXPECTED_RESPONSE = -3;
    public const int MALFORMED_RESPONSE = -4;
    public const int NOT_ALLOWED = -5;
    public const int INVALID_ARGUMENT = -6;
    /// <summary>
    /// Shares -6 with INVALID_ARGUMENT, so Describe has one case for both, and either constant
    /// describes as "Invalid argument".
    /// </summary>
    public const int INVALID_PARAMETER = -6;
    public const int INDEX_OUT_OF_RANGE = -7;
    public const int INPUT_MISSING = -8;
    public const int UNSUPPORTED = -10;
    public const int TIMEOUT = -11;
    public const int CANCELLED = -13;
    public const int FIELD_IS_NOT_STRUCTURED = -20;
    public const int OBJECT_INTERNAL_ERROR = -21;
    public const int FIELD_NOT_FOUND = -22;
    public const int FORM_BAD_CONTROL_OBJECT = -23;
    /// <summary>
    /// Describe has no case for this value, so it reads "Error -999".
    /// </summary>
    public const int GENERAL_ERROR = -999;

    internal static string Describe(int code)
    {
      switch (code)
      {
        case INTERNAL_ERROR: return "Invalid state";
        case TRANSPORT_ERROR: return "Communication with the server failed";
        case UNEXPECTED_RESPONSE: return "Unexpected response from the server";
        case MALFORMED_RESPONSE: return "Malformed response from the server";
        case NOT_ALLOWED: return "Operation not allowed on this object";
        case INVALID_ARGUMENT: return "Invalid argument";
        case INDEX_OUT_OF_RANGE: return "Index out of range";
        case INPUT_MISSING: return "Input missing";
        case UNSUPPORTED: return "Not supported";
        case TIMEOUT: return "Timed out";
        case CANCELLED: return "Transaction cancelled";
        case FIELD_IS_NOT_STRUCTURED: return "Field is not structured";
        case OBJECT_INTERNAL_ERROR: return "Object internal error";
        case FIELD_NOT_FOUND: return "Field not found";
        case FORM_BAD_CONTROL_OBJECT: return "Bad control object for the form";
        // For example, server code 1234 becomes "Error 1234".
        default: return "Error " + code;
      }
    }
  }
}
