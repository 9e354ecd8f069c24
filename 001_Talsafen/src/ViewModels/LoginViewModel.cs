/*
 * Backs a login screen that accepts either a card number or a phone number, plus a last name and a
 * password. The constructor prefills the number and last name from secure storage, builds both
 * commands and sizes the input field from the configured card lengths. Submit strips the input to
 * decide between phone and card, checks a card with the user service, logs in and then navigates
 * to "/splash". Errors are tracked through the base class's validation store, and the command's
 * can-execute state reads it. On iOS tablets, OnAppearing registers the guided-access and swipe
 * observers and OnDisappearing removes them, so these two calls must stay paired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Talsafen.Api;
using Talsafen.Events;
using Talsafen.Extensions;
using Talsafen.Models;
using Talsafen.Resx;
using Talsafen.Services;
using Talsafen.Validation;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System.ComponentModel.DataAnnotations;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace Talsafen.ViewModels
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Post-MVP Design Review Item")]
    public class LoginViewModel : ViewModelBase
    {
        private readonly IUserService _userService;
        private readonly ISecureStorage _secureStorage;
        private readonly IUserDialogs _userDialogs;
        private readonly IKickbackApi _kickbackApi;
        private readonly IKioskService _kioskService;
        private readonly IOffersService _offersService;
        /// <summary>
        /// Read from the kiosk service on every access, so the appear, change and disappear
        /// handlers each see the current kiosk state rather than a cached one.
        /// </summary>
        private bool IsKiosk => _kioskService.IsKiosk;
        private string _cardNumber;
        private string _cardNumberError;
        private string _password;
        private string _passwordError;
        private string _lastName;
        private string _lastNameError;
        private int _maxLength;
        private bool _showBrandedLogo = true;
        private double _logoHeight = -1;
        private DelegateCommand _submitCommand;
        private DelegateCommand _forgotPasswordCommand;

        public LoginViewModel(IOffersService offersService, INavigationService navigationService
          , IPageDialogService pageDialogService, IDeviceService deviceService, IUserService userService
          , ISecureStorage secureStorage, IUserDialogs userDialogs, IKickbackApi api, IAnalyticsService analyticsService
            , IKioskService kioskService) : base(navigationService, pageDialogService, deviceService, analyticsService)
        {
            _userService = userService;
            _secureStorage = secureStorage;
            _userDialogs = userDialogs;
            _kickbackApi = api;
            _kioskService = kioskService;
            _offersService = offersService;
            try
            {
                // Blocks on the async storage reads with .Result, so any failure arrives as an
                // exception and is handled by the catch below. A stored mobile number that is not
                // blank takes priority over a stored card number.
                var mobile = _secureStorage.GetAsync("Mobile").Result ?? string.Empty;
                if (!string.IsNullOrWhiteSpace(mobile))
                {
                    CardNumber = mobile;
                }
                else
                {
                    CardNumber = _secureStorage.GetAsync("CardNumber").Result ?? string.Empty;
                }
                LastName = _secureStorage.GetAsync("LastName").Result ?? string.Empty;
            }
            // Skip all exceptions... possibly not found.
            catch (Exception)
            {
                // Any failure resets both fields, which also discards a card number that was read
                // before the failing call.
                CardNumber = string.Empty;
                LastName = string.Empty;
            }
            MessagingCenter.Subscribe<object, KeyboardToggledEventArgs>(this, "KeyboardToggled", KeyboardToggled);
            // ObservesProperty makes Prism re-run CanExecuteSubmit whenever any of these four
            // properties raises a change notification, so the button enables and disables as the
            // user types.
            SubmitCommand = new DelegateCommand((async () => await Submit()), CanExecuteSubmit).ObservesProperty(() => CardNumber).ObservesProperty(() => Password).ObservesProperty(() => LastName).ObservesProperty(() => HasErrors);
            ForgotPasswordCommand = new DelegateCommand((async () => await ForgotPassword()));
            // Settings.CardLengths is a comma-separated list of integers. int.Parse throws on any
            // entry that is not a number, and that exception is not caught here. For "16,19" the
            // longest length is 19, giving a MaxLength of 19 + 19/4 - 1 = 19 + 4 - 1 = 22.
            var longestCardLength = Settings.CardLengths.Split(',').Select(x => int.Parse(x)).Max();
            MaxLength = (longestCardLength + (longestCardLength / 4)) - 1;
        }


        public void KeyboardToggled(object sender, KeyboardToggledEventArgs e)
        {
            // Hides the logo while the keyboard is shown and brings it back when the keyboard is
            // dismissed.
            ShowBrandedLogo = !e.IsDisplayed;
        }

        /// <summary>
        /// These attributes only take effect when validation runs, as ValidateProperty does in
        /// ForgotPassword. The setter below does not validate by itself.
        /// </summary>
        [Required(ErrorMessage = "Card or Phone Number is required.")]
        [CardOrPhoneValidator]
        public string CardNumber
        {
            get { return _cardNumber; }
            set
            {
                // Returning early on an equal value skips the change notification, which would
                // otherwise also make SubmitCommand re-check whether it can run.
                if (string.Equals(_cardNumber, value, StringComparison.Ordinal))
                {
                    return;
                }
                _cardNumber = value;
                OnPropertyChanged();
            }
        }

        public string CardNumberError
        {
            get { return _cardNumberError; }
            set
            {
                if (string.Equals(_cardNumberError, value, StringComparison.Ordinal))
                {
                    return;
                }
                _cardNumberError = value;
                OnPropertyChanged();
            }
        }

        [Required(ErrorMessage = "Password is required.")]
        public string Password
        {
            get { return _password; }
            set
            {
                if (string.Equals(_password, value, StringComparison.Ordinal))
                {
                    return;
                }
                _password = value;
                OnPropertyChanged();
            }
        }

        public string PasswordError
        {
            get { return _passwordError; }
            set
            {
                if (string.Equals(_passwordError, value, StringComparison.Ordinal))
                {
                    return;
                }
                _passwordError = value;
                OnPropertyChanged();
            }
        }

        [Required(ErrorMessage = "Last Name is required.")]
        public string LastName
        {
            get { return _lastName; }
            set
            {
                if (string.Equals(_lastName, value, StringComparison.Ordinal))
                {
                    return;
                }
                _lastName = value;
                OnPropertyChanged();
            }
        }

        public string LastNameError
        {
            get
            {
                return _lastNameError;
            }
            set
            {
                if (string.Equals(_lastNameError, value, StringComparison.Ordinal))
                {
                    return;
                }
                _lastNameError = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The setter is private because the value comes only from the card-length calculation in
        /// the constructor.
        /// </summary>
        public int MaxLength
        {
            get { return _maxLength; }
            private set
            {
                if (_maxLength == value)
                {
                    return;
                }
                _maxLength = value;
                OnPropertyChanged();
            }
        }

        public bool ShowBrandedLogo
        {
            get { return _showBrandedLogo; }
            set
            {
                if (_showBrandedLogo == value)
                {
                    return;
                }
                _showBrandedLogo = value;
                OnPropertyChanged();
            }
        }

        public double LogoHeight
        {
            get { return _logoHeight; }
            set
            {
                if (_logoHeight == value)
                {
                    return;
                }
                _logoHeight = value;
                OnPropertyChanged();
            }
        }

        public DelegateCommand SubmitCommand
        {
            get { return _submitCommand; }
            private set
            {
                if (Equals(_submitCommand, value))
                {
                    return;
                }
                _submitCommand = value;
                OnPropertyChanged();
            }
        }

        public DelegateCommand ForgotPasswordCommand
        {
            get { return _forgotPasswordCommand; }
            private set
            {
                if (Equals(_forgotPasswordCommand, value))
                {
                    return;
                }
                _forgotPasswordCommand = value;
                OnPropertyChanged();
            }
        }

        public async Task Submit()
        {
            // Returns before the loading dialog is shown, so this path has nothing to hide. Every
            // later exit calls HideLoading.
            if (_kickbackApi.ToastIfNoInternet()) return;
            _userDialogs.ShowLoading(Strings.CardEntryProgressMessage);
            // Keeps only digits, '+' and 'x', and treats exactly 10 remaining characters as a
            // phone number. "(555) 010-0199" strips to "5550100199", which is a phone.
            // "+15550100199" is 12 characters long, so it is handled as a card. A 16-digit card
            // number is also handled as a card.
            var rgx = new Regex(@"[^0-9+x]");
            var numberStripped = rgx.Replace(CardNumber, "");
            var isPhone = numberStripped.Length == 10;
            if (!isPhone)
            {
                // Only cards are checked before login. A failed check has already set the field
                // error, or the service has already reported an HTTP failure.
                if (!await CheckCardNumber())
                {
                    _userDialogs.HideLoading();
                    return;
                }
            }
            // Attempting to Login
            if (!await Login(isPhone))
            {
                _userDialogs.HideLoading();
                // Any errors are handled in the Login method.
                return;
            }
            _userDialogs.HideLoading();
            // The leading "/" makes this an absolute Prism navigation, which replaces the
            // navigation stack instead of pushing onto it.
            var result = await NavigationService.NavigateAsync("/splash");
            if (result.Success) return;
            // A failed navigation rethrows its exception, so it leaves the async lambda that
            // SubmitCommand runs.
            throw result.Exception;
        }

        public async Task ForgotPassword()
        {
            if (_kickbackApi.ToastIfNoInternet()) return;
            // Validates only the number, using its Required and CardOrPhoneValidator attributes.
            // The password and last name are not needed to request a reset.
            ValidateProperty(CardNumber, "CardNumber");
            if (GetErrors("CardNumber").Cast<string>().Any()) return;
            // Attempt to send reset password email.
            // Check if card number is a phone number...
            var rgx = new Regex(@"[^0-9+x]");
            var cardNumberOnly = rgx.Replace(CardNumber, "");
            if (cardNumberOnly.Length == 10)
            {
                // Passes the unstripped input to the lookup. When the lookup succeeds, the card
                // number it returns replaces the stripped phone digits.
                var phoneResponse = await _kickbackApi.CardFromPhone(CardNumber);
                if (!phoneResponse.Succeeded)
                {
                    // No alert is shown here when the failure carries an HTTP exception.
                    if (phoneResponse.HttpException == null)
                    {
                        await PageDialogService.DisplayAlertAsync(Strings.GlobalErrorTitle, "Unable to send reset password link using that phone number.", Strings.GlobalOkButton);
                    }
                    return;
                }
                cardNumberOnly = phoneResponse.Data.CardNumber;
            }
            // The loading dialog covers only the reset request, not the phone lookup above it.
            _userDialogs.ShowLoading("");
            var response = await _kickbackApi.SendResetPinLink(cardNumberOnly);
            _userDialogs.HideLoading();
            if (response.StatusCode == KickbackStatusCode.Success)
            {
                await PageDialogService.DisplayAlertAsync("Reset PIN link sent.", Strings.PasswordResetMessage, Strings.GlobalOkButton);
            }
            else if (response.HttpException == null)
            {
                await PageDialogService.DisplayAlertAsync("Unable to send reset PIN link.", response.Message, Strings.GlobalOkButton);
            }
        }

        /// <summary>
        /// Maps the user service's response to true or false. InvalidCard shows the service's
        /// message, and CardNotRegistered shows a fixed message. Both put that message in
        /// CardNumberError and the error store, which makes HasErrors true and disables Submit. An
        /// HttpException response returns false without adding any error. Any other response counts
        /// as a valid card.
        /// </summary>
        internal async Task<bool> CheckCardNumber()
        {
            var response = await _userService.CheckCardNumber(CardNumber);
            switch (response.Response)
            {
                case UserServiceUIResponse.InvalidCard:
                    CardNumberError = response.ErrorMessage;
                    AddError("CardNumber", response.ErrorMessage);
                    return false;
                case UserServiceUIResponse.CardNotRegistered:
                    var errorMessage = "Card must be registered before logging in.";
                    CardNumberError = errorMessage;
                    AddError("CardNumber", errorMessage);
                    return false;
                case UserServiceUIResponse.HttpException:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the raw CardNumber, not the stripped one, under the key "mobile" or "cardnumber",
        /// followed by LastName and PIN. On success the card number is recorded as an analytics
        /// user property. Phone-verification, duplicate-phone and HTTP failures return false
        /// without setting anything here.
        /// </summary>
        internal async Task<bool> Login(bool isPhoneNumber = false)
        {
            var parameters = new List<NameValue>();
            if (isPhoneNumber)
            {
                parameters.Add(new NameValue("mobile", CardNumber));
            }
            else
            {
                parameters.Add(new NameValue("cardnumber", CardNumber));
            }
            parameters.Add(new NameValue("LastName", LastName));
            parameters.Add(new NameValue("PIN", Password));
            var response = await _userService.Login(parameters, _offersService);
            if (response.Response == UserServiceUIResponse.LoginSucceeded)
            {
                AnalyticsService.SetUserProperty("card_number", CardNumber);
                return true;
            }
            if (response.Response == UserServiceUIResponse.PhoneVerificationRequired
                || response.Response == UserServiceUIResponse.DuplicatePhone
                || response.Response == UserServiceUIResponse.HttpException)
            {
                return false;
            }
            else if (response.Response == UserServiceUIResponse.ValidateCredentialsFailed)
            {
                // After rejected credentials, this clears the password held by the user service
                // and shows the error message under the password field. Any other failure is shown
                // in a popup instead.
                _userService.Password = "";
                PasswordError = response.ErrorMessage;
            }
            else
            {
                NavigationService.ShowPopup($"{Strings.LoginLoginButton} Status", response.ErrorMessage, Strings.GlobalOkButton);
            }
            return false;
        }

        public bool CanExecuteSubmit()
        {
            // Submit is enabled only when no validation errors exist and both the number and the
            // password are non-empty. LastName is not part of this check.
            return (!HasErrors && !string.IsNullOrEmpty(CardNumber) && !string.IsNullOrEmpty(Password));
        }

        public bool CanExecuteForgotPassword()
        {
            return (!string.IsNullOrWhiteSpace(CardNumber));
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // A number passed in by navigation overrides the one loaded from storage. The stored
            // last name is cleared along with it.
            if (parameters.ContainsKey("card_number"))
            {
                CardNumber = parameters.GetValue<string>("card_number");
                LastName = string.Empty;
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            AnalyticsService.TrackScreen("Login Page", "LoginPage.xaml");
            ShowBrandedLogo = true;
            // Guided-access and swipe handling run only on iOS tablets. The swipe observer is
            // registered on appearing only when kiosk mode is already active. GuidedAccessChanged
            // covers later switches into or out of kiosk mode.
            if (Device.Idiom == TargetIdiom.Tablet && Device.RuntimePlatform == "iOS")
            {
                _kioskService.RegisterGuidedAccessDidChangeNotification(GuidedAccessChanged);
                if (IsKiosk)
                {
                    //Looks for swipes
                    _kioskService.RegisterUniMagNotifications(ReceivedUniMagData);
                }
            }
        }

        public void GuidedAccessChanged()
        {
            if (!(Device.Idiom == TargetIdiom.Tablet && Device.RuntimePlatform == "iOS"))
            {
                return;
            }
            // Entering kiosk mode clears the field and starts listening for swipes. Leaving kiosk
            // mode removes the swipe observers.
            if (IsKiosk)
            {
                //Looks for swipes
                CardNumber = string.Empty;
                _kioskService.RegisterUniMagNotifications(ReceivedUniMagData);
            }
            else
            {
                _kioskService.UnregisterUniMagObservers();
            }
        }

        /// <summary>
        /// Async void because it is a notification callback, so it has no caller that can await it.
        /// The regex captures the first run of digits that follows a non-digit character: "X12345?"
        /// yields "12345". A string that starts with digits and contains no non-digit before a
        /// digit run does not match. The card number is stored both on this view model and on the
        /// user service.
        /// </summary>
        public async void ReceivedUniMagData(string result)
        {
            var rgx = new Regex(@"[^0-9]([0-9]+)");
            var match = rgx.Match(result);
            if (match.Success)
            {
                var card = match.Groups[1].Value;
                CardNumber = card;
                _userService.CardNumber = card;
            }
            else //Failure
            {
                // After the alert closes, a new swipe is started so the user can try again.
                await PageDialogService.DisplayAlertAsync(Strings.CardEntrySwipeErrorTitle, Strings.CardEntrySwipeErrorMessage, Strings.GlobalOkButton);
                _kioskService.StartSwipe();
            }
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            if (!(Device.Idiom == TargetIdiom.Tablet && Device.RuntimePlatform == "iOS"))
            {
                return;
            }
            // IsKiosk is read again here, so this removes the swipe observers only if kiosk mode
            // is active at the moment the page disappears.
            _kioskService.UnregisterGuidedAccessDidChangeObserver();
            if (IsKiosk)
            {
                _kioskService.UnregisterUniMagObservers();
            }
        }
    }
}
