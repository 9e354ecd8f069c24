/*
 * Applies a promo code to the signed-in member's card. The code starts as any code the deep-link
 * service holds. Submit checks for a non-blank code, internet and sign-in, then sends the trimmed
 * code to the API. Success closes the popup, shows the server's message and refreshes the balance;
 * failure keeps the popup open with an error alert.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Talsafen.Api;
using Talsafen.Resx;
using Talsafen.Services;

namespace Talsafen.ViewModels
{
    /// <summary>
    /// Applies a promo code to the member's card. A code from a deep link is filled in.
    /// </summary>
    public class PromoCodePopupViewModel : ViewModelBase
    {
        readonly IKickbackApi _api;
        readonly IUserService _userService;
        readonly IUserDialogs _userDialogs;

        public PromoCodePopupViewModel(INavigationService navigationService,
                                       IPageDialogService pageDialogService,
                                       IDeviceService deviceService,
                                       IAnalyticsService analyticsService,
                                       IKickbackApi api,
                                       IUserService userService,
                                       IUserDialogs userDialogs,
                                       IDeepLinkService deepLinkService)
            : base(navigationService, pageDialogService, deviceService, analyticsService)
        {
            _api = api;
            _userService = userService;
            _userDialogs = userDialogs;
            // Read once, at construction; a deep link arriving later does not change an open
            // popup.
            PromoCode = deepLinkService.PromoCode;

            SubmitCommand = new DelegateCommand(async () => await Submit());
            CancelCommand = new DelegateCommand(async () => await NavigationService.GoBackAsync());
        }

        public DelegateCommand SubmitCommand { get; }
        public DelegateCommand CancelCommand { get; }

        string _promoCode;
        public string PromoCode
        {
            get => _promoCode;
            set => SetProperty(ref _promoCode, value);
        }

        internal async Task Submit()
        {
            // A blank or whitespace code does nothing and shows no message. With no internet, a
            // toast shows instead.
            if (string.IsNullOrWhiteSpace(PromoCode) || _api.ToastIfNoInternet())
                return;
            // When signed out, the helper shows its popup and returns true, so no request is sent.
            if (_userService.ShowPopUpOnNotLoggedIn())
                return;

            _userDialogs.ShowLoading();
            // Surrounding spaces are trimmed, so " SAVE10 " is sent as "SAVE10".
            var response = await _api.ApplyPromoCode(_userService.CardNumber, PromoCode.Trim());
            _userDialogs.HideLoading();

            // The message falls back to the HTTP exception's text and may be null.
            var message = response.Message ?? response.HttpException?.Message;
            if (response.Succeeded)
            {
                // Goes back first, so the alert appears after the popup has closed.
                await NavigationService.GoBackAsync();
                await PageDialogService.DisplayAlertAsync(Strings.PromoCodeMenuItem, message, Strings.GlobalOkButton);
                // The new points show on the home tab.
                await _userService.GetBalance();
            }
            else
            {
                // On failure the popup stays open with the code kept, so it can be edited and sent
                // again.
                await PageDialogService.DisplayAlertAsync(Strings.GlobalErrorTitle, message, Strings.GlobalOkButton);
            }
        }
    }
}
