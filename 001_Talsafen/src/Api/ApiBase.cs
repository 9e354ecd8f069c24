/*
 * Shared base for the app's API clients. It holds the injected dialog, navigation, crash-log,
 * alert and analytics services, plus one toast built at construction. Subclasses call
 * ToastIfNoInternet to cut offline work short and call WarnNoInternetThenOtherExeption from their
 * catch blocks. That method runs the offline check first, and only when the device is online does
 * it show an alert and log the exception.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Talsafen.Exceptions;
using Talsafen.Extensions;
using Talsafen.Resx;
using Talsafen.Services;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;

namespace Talsafen.Api {

  public partial class ApiBase {

    internal readonly IUserDialogs _userDialogs;
    internal readonly INavigationService _navigationService;
    internal readonly ICrashLog _crashLog;
    internal readonly IPageDialogService _pageDialogService;
    internal readonly IAnalyticsService _analyticsService;
    internal readonly ToastConfig _toastConfig;

    public ApiBase(IUserDialogs userDialogs,
      INavigationService navigationService, ICrashLog crashLog, IPageDialogService pageDialogService, IAnalyticsService analyticsService) {
      // Every toast reuses this one config: the network error text, shown for five seconds at the
      // bottom in the button colours with an error icon.
      _toastConfig = new ToastConfig(Strings.NetworkErrorMessage);
      _toastConfig.Duration = new TimeSpan(0, 0, 5);
      _toastConfig.Position = ToastPosition.Bottom;
      _toastConfig.BackgroundColor = (System.Drawing.Color)ColorsExtension.FromHex(Colors.ButtonBackgroundColor);
      _toastConfig.MessageTextColor = (System.Drawing.Color)ColorsExtension.FromHex(Colors.ButtonTextColor);
      _toastConfig.Icon = "icon_trx_error";
      _crashLog = crashLog;
      _pageDialogService = pageDialogService;
      _analyticsService = analyticsService;
      _navigationService = navigationService;
      _userDialogs = userDialogs;
    }

    /// <summary>
    /// Returns true after showing the toast when there is no full internet access, so callers can
    /// stop. Any NetworkAccess other than Internet, such as Local or ConstrainedInternet, counts as
    /// offline.
    /// </summary>
    public bool ToastIfNoInternet(bool doGoHome) {
      if (Connectivity.NetworkAccess == NetworkAccess.Internet) {
        return false;
      }
      _userDialogs.Toast(_toastConfig);
      if (doGoHome) {
        _navigationService.GoHome();
      }
      return true;
    }

    internal async Task WarnNoInternetThenOtherExeption(Exception e, string postData, string callName, bool doGoHome) {
      // Without internet only the toast is shown, and the call navigates home only when doGoHome
      // asks for it.
      if (ToastIfNoInternet(doGoHome)) {
        return;
      }
      Dictionary<string, string> analyticsParameters = new Dictionary<string, string> {
            {"error_message", e.Message },
            {"stack_trace", e.StackTrace}
          };

      // Cancellations and timeouts get a fixed timeout message and only an analytics event; other
      // exceptions also reach the crash log.
      if (e is OperationCanceledException || e is TaskCanceledException || e is TimeoutException) {
        await _pageDialogService.DisplayAlertAsync(Strings.GlobalErrorTitle, callName+" "+Strings.ApiTimeoutErrorMessage, Strings.GlobalOkButton);
        _analyticsService.LogEvent("api_timeout", analyticsParameters);
      } else {
        try { // UI might not be available
          await _pageDialogService.DisplayAlertAsync(Strings.GlobalErrorTitle, callName + " " +e.Message, Strings.GlobalOkButton);
        } catch (Exception) {

        }        
        _analyticsService.LogEvent("api_exception", analyticsParameters);
        // The crash text joins the message, the inner exception's message (an empty line when
        // there is none) and the stack trace.
        _crashLog.LogUnhandledException(new CodeFlowCrashException(e.Message + "\n" + e.InnerException?.Message + "\n" + e.StackTrace, ExceptionType.DiplayedToUser), "WarnNoInternetThenOtherExeption in "+ callName);
      }
    }
  }
}
