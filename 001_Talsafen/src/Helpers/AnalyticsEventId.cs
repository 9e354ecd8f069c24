/*
 * Analytics event name strings in lower snake case. They cover login attempts, logout, enrollment,
 * register and dispense, and update attempts. Three further events record verification exceptions,
 * API timeouts or exceptions, and caught exceptions.
 */
namespace Talsafen.Helpers {
  public static class AnalyticsEventId {
    public const string TRY_LOGIN = "try_login";
    public const string LOGGED_OUT = "logged_out";
    public const string ENROLL = "enroll";
    public const string REGISTER_AND_DISPENSE = "register_and_dispense";
    public const string TRY_UPDATE = "try_update";
    public const string VERIFICATION_EXCEPTION = "verification_exception";
    public const string API_TIMEOUT = "api_timeout";
    public const string API_EXCEPTION = "api_exception";
    public const string CAUGHT_EXCEPTION = "caught_exception";
  }
}
