using System;

namespace Talsafen.Api {
  /// <summary>
  ///  Event Args for when an exception happens in an API call
  /// </summary>
  public class ExceptionEvent : EventArgs {
    /// <summary>
    /// The exception raised during the API call.
    /// </summary>
    public Exception Exception;
  }
}
