/*
 * Parameter names attached to analytics events: success, error message, stack trace and code.
 */
namespace Talsafen.Helpers {
  public static class AnalyticsParameterId {
    public const string SUCCESS = "success";
    public const string ERROR_MESSAGE= "error_message";
    public const string STACK_TRACE = "stack_trace";
    public const string CODE = "code";
  }
}
