/*
 * Drives the landing screen: it offers login and sign-up navigation, refreshes program properties
 * on appearing, and on non-kiosk devices tries a saved-credential login that jumps to the splash
 * route on success. On iOS tablets it subscribes to guided-access changes, and in kiosk mode to
 * card-reader (UniMag) data as well. GuidedAccessChanged turns the reader subscription on or off
 * as kiosk state flips, and OnDisappearing removes what OnAppearing registered. Swiped reader data
 * is reduced to its first digit run, checked through the user service, and routed to login,
 * sign-up, an inline error or a restarted swipe.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Talsafen.Api;
using Talsafen.Services;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using ZXing.Common;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Talsafen.Resx;

namespace Talsafen.ViewModels
{
    public class LandingViewModel : ViewModelBase
    {
        private IUserService _userService;
        private ISecureStorage _secureStorage;
        private IUserDialogs _userDialogs;
        private IKioskService _kioskService;
        private IKickbackApi _api;
        private IProgramPropertiesService _programPropertiesService;

        private string _loginError;

        /// <summary>
        /// Bound error text shown for an invalid card; set only by ReceivedUniMagData.
        /// </summary>
        public string LoginError
        {
            get => _loginError;
            set => SetProperty(ref _loginError, value);
		}

        public LandingViewModel(IKickbackApi api,
                                INavigationService navigationService,
                                IPageDialogService pageDialogService,
                                IDeviceService deviceService,
                                IUserService userService,
                                ISecureStorage secureStorage,
                                IUserDialogs userDialogs,
                                IAnalyticsService analyticsService,
                                IKioskService kioskService,
                                IProgramPropertiesService programPropertiesService) 
            : base(navigationService, pageDialogService, deviceService, analyticsService)
        {
            _userService = userService;
            _secureStorage = secureStorage;
            _userDialogs = userDialogs;
            _kioskService = kioskService;
            _api = api;
            _programPropertiesService = programPropertiesService;

            // Both commands call the navigation helpers with no card number, so the routes carry
            // no query string.
            SignUpCommand = new DelegateCommand(async () =>
            {
                await NavigateToSignUp();
            });

            LoginCommand = new DelegateCommand(async () =>
            {
                await NavigateToLogin();
            });
        }

        private DelegateCommand _loginCommand;
        public DelegateCommand LoginCommand
        {
            get => _loginCommand;
            private set => SetProperty(ref _loginCommand, value);
        }

        private DelegateCommand _signUpCommand;
        public DelegateCommand SignUpCommand
        {
            get => _signUpCommand;
            private set => SetProperty(ref _signUpCommand, value);
        }

        /// <summary>
        /// With a non-blank number the route becomes "enrollment?card_number=1234", and with null
        /// or whitespace it is plain "enrollment". A failed navigation is rethrown so the caller
        /// sees the exception.
        /// </summary>
        public async Task NavigateToSignUp(string cardNumber = null)
        {
            // Card number param is just to pass around barcode/UniMag number
            var result = await NavigationService.NavigateAsync($"enrollment{(!string.IsNullOrWhiteSpace(cardNumber) ? $"?card_number={cardNumber}" : "")}");
            if (!result.Success)
            {
                throw result.Exception;
            }
        }
        /// <summary>
        /// Same pattern as NavigateToSignUp, but the route "./login" is relative to the current
        /// page.
        /// </summary>
        public async Task NavigateToLogin(string cardNumber = null)
        {
            // Card number param is just to pass around barcode/UniMag number
            var result = await NavigationService.NavigateAsync($"./login{(!string.IsNullOrWhiteSpace(cardNumber) ? $"?card_number={cardNumber}" : "")}");
            if (!result.Success)
            {
                throw result.Exception;
            }
        }

		public override async void OnAppearing()
		{
			base.OnAppearing();
			AnalyticsService.TrackScreen("Landing Page", "LandingPage.xaml");
			// Properties are refreshed before any login attempt or kiosk registration runs.
			await _programPropertiesService.UpdateProperties();

            if (!_kioskService.IsKiosk)
			{
                _userDialogs.ShowLoading(Strings.CardEntryProgressMessage);
                // The loading overlay covers the saved-parameter login, and the overlay is hidden
                // before the result is checked. On success, the absolute "/splash" route replaces
                // the navigation stack in Prism, so the user leaves the landing page.
                bool success = await _api.LogInWithSavedParams(false);
                _userDialogs.HideLoading();

                if (success)
                {
                    INavigationResult result = await NavigationService.NavigateAsync("/splash");
                    if (!result.Success)
                    {
                        throw result.Exception;
                    }
                }
            }

			// Guided-access and reader hooks apply only to iOS tablets. The reader is registered
			// here only if the device is already in kiosk mode, and later changes come through
			// GuidedAccessChanged.
			if (Device.Idiom == TargetIdiom.Tablet &&
				Device.RuntimePlatform == Device.iOS)
			{
                _kioskService.RegisterGuidedAccessDidChangeNotification(GuidedAccessChanged);
                if (_kioskService.IsKiosk) 
				{
                    _kioskService.RegisterUniMagNotifications(ReceivedUniMagData);
				}
			}
		}

        /// <summary>
        /// Runs when guided access changes and re-reads IsKiosk. Entering kiosk mode starts
        /// listening to the reader, and leaving it removes the reader observers.
        /// </summary>
        public void GuidedAccessChanged()
		{
            if (Device.Idiom == TargetIdiom.Tablet &&
                Device.RuntimePlatform == Device.iOS)
			{
                if (_kioskService.IsKiosk)
                {
                    _kioskService.RegisterUniMagNotifications(ReceivedUniMagData);
                }
                else
                {
                    _kioskService.UnregisterUniMagObservers();
                }
            }
		}

        public async void ReceivedUniMagData(string result)
        {
            // Match a non-digit character followed by a string of digits
            // Won't capture any non-numerical encoding information that we aren't interested in
            Regex reg = new Regex(@"[^0-9]([0-9]+)");
            Match match = reg.Match(result);

            if (match.Success)
            {
                string number = match.Groups[1].Value;

                // The extracted digits, not the raw reader string, are sent for checking and
                // passed on as the card number.
                UserServiceResponse checkCardResult = await _userService.CheckCardNumber(number);

                // Response values not listed here fall through with no action, so nothing is shown
                // and no swipe restarts.
                switch (checkCardResult.Response)
                {
                    // The API has already shown the failure; swiping restarts as after a no-match.
                    case UserServiceUIResponse.HttpException:
                        _kioskService.StartSwipe();
                        break;
                    case UserServiceUIResponse.InvalidCard:
                        LoginError = checkCardResult.ErrorMessage;
                        break;
                    case UserServiceUIResponse.CardRegistered:
                        await NavigateToLogin(number);
                        break;
                    case UserServiceUIResponse.CardNotRegistered:
                        await NavigateToSignUp(number);
                        break;
                }
            }
            else
            {
                // Data with no usable digit run shows an alert, and swiping restarts once the
                // alert is dismissed.
                await PageDialogService.DisplayAlertAsync(Strings.CardEntrySwipeErrorTitle,
                                                          Strings.CardEntrySwipeErrorMessage,
                                                          Strings.GlobalOkButton);
                _kioskService.StartSwipe();
            }
        }

		/// <summary>
		/// The guided-access observer is always removed on iOS tablets. Reader observers are
		/// removed only if the device is in kiosk mode now.
		/// </summary>
		public override void OnDisappearing()
		{
			base.OnDisappearing();

			if (Device.Idiom == TargetIdiom.Tablet &&
               Device.RuntimePlatform == Device.iOS)
			{
                _kioskService.UnregisterGuidedAccessDidChangeObserver();

                if (_kioskService.IsKiosk)
                {
                    _kioskService.UnregisterUniMagObservers();
                }
            }
        }
	}
}
