/*
 * View model for a sign-up screen that adds a card number, a four-digit PIN with confirmation, and
 * an optional activation code to the inherited personal-info form. Submit validates every field
 * and, if none fail, opens a terms popup. When navigation comes back with terms_accepted set,
 * Register checks the card and activation code, refreshes program properties, calls the user
 * service to enroll, and then loads follow-up data. Failures are shown through per-field error
 * properties, AddError entries and EnrollmentError. On iOS tablets the kiosk service can feed
 * swiped card data straight into CardNumber.
 */
using Acr.UserDialogs;
using Talsafen.Api;
using Talsafen.Extensions;
using Talsafen.Models;
using Talsafen.Resx;
using Talsafen.Services;
using Talsafen.Validation;
using Plugin.Geofence;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace Talsafen.ViewModels
{
    public class EnrollmentViewModel : UserInfoViewModel
    {
        readonly IKioskService _kioskService;
        readonly IPromoService _promoService;
        readonly IOffersService _offersService;
        readonly IProgramPropertiesService _programPropertiesService;
        IKickbackApi _kickbackApi;

        public EnrollmentViewModel(IPlatformService platformService, IOffersService offersService, IPromoService promoService, INavigationService navigationService, IPageDialogService pageDialogService, IDeviceService deviceService, IUserService userService, IEventAggregator eventAggregator, IUserDialogs userDialogs, IAnalyticsService analyticsService, IKickbackApi api, IKioskService kioskService, IDialogService dialogService, IPreferences preferences, IPermissions permissions, IGeofence geofence, IGeofencingService geofencingService, IBackgroundLocationManager backgroundLocationManager, ILocationService locationService, IProgramPropertiesService programPropertiesService) : base(platformService, navigationService, pageDialogService, deviceService, userService, eventAggregator, userDialogs, analyticsService, api, dialogService, preferences, permissions, geofence, geofencingService, backgroundLocationManager, locationService)
        {
            _kioskService = kioskService;
            _promoService = promoService;
            _offersService = offersService;
            _programPropertiesService = programPropertiesService;
            _kickbackApi = api;
        }

        string enrollmentCardMessage = Strings.PersonalInfoHasCardMessage;
        public string EnrollmentCardMessage
        {
            get => enrollmentCardMessage;
            set
            {
                if (string.Equals(enrollmentCardMessage, value))
                    return;
                enrollmentCardMessage = value;
                OnPropertyChanged(nameof(EnrollmentCardMessage));
            }
        }

        /// <summary>
        /// Starts true, which matches CardNumber being created with isRequired: true in
        /// InitializeFields.
        /// </summary>
        bool haveCardSegmentSelected = true;
        public bool HaveCardSegmentSelected
        {
            get => haveCardSegmentSelected;
            set
            {
                if (haveCardSegmentSelected == value)
                    return;
                haveCardSegmentSelected = value;
                OnPropertyChanged(nameof(HaveCardSegmentSelected));

                // Toggling the segment switches whether a card number is mandatory. It also picks
                // the matching hint text, and the field is revalidated right away so an error from
                // the other mode does not linger.
                if (haveCardSegmentSelected)
                {
                    CardNumber.IsRequired = true;
                    EnrollmentCardMessage = Strings.PersonalInfoHasCardMessage;
                }
                else
                {
                    CardNumber.IsRequired = false;
                    EnrollmentCardMessage = Strings.PersonalInfoNeedsCardMessage;
                }

                ValidateEnrollmentField(CardNumber);
            }
        }

        EnrollmentField<string> _cardNumber;
        public EnrollmentField<string> CardNumber
        {
            get => _cardNumber;
            set
            {
                if (Equals(CardNumber, value))
                    return;
                _cardNumber = value;
                OnPropertyChanged(nameof(CardNumber));
            }
        }

        /// <summary>
        /// The Required and RegularExpression attributes are checked by ValidateProperty.
        /// HandleValidationResults then copies the first message into PinNumberError, so "123"
        /// gives "PIN must be 4 digits".
        /// </summary>
        string pinNumber;
        [Required(ErrorMessage = "Required field"), RegularExpression(@"^[0-9]{4}$", ErrorMessage = "PIN must be 4 digits")]
        public string PinNumber
        {
            get => pinNumber;
            set
            {
                if (string.Equals(pinNumber, value))
                    return;
                pinNumber = value;
                OnPropertyChanged(nameof(PinNumber));
                ValidateProperty(PinNumber);
            }
        }

        string verifyPin;
        /// <summary>
        /// Compares against PinNumber's current value. VerifyPinError is refreshed only when
        /// VerifyPin itself changes or ValidateAllFields runs, not when PinNumber changes.
        /// </summary>
        [Compare("PinNumber", ErrorMessage = "PINs must match")]
        public string VerifyPin
        {
            get => verifyPin;
            set
            {
                if (string.Equals(verifyPin, value))
                    return;
                verifyPin = value;
                OnPropertyChanged(nameof(VerifyPin));
                ValidateProperty(VerifyPin);
            }
        }

        string pinNumberError;
        public string PinNumberError
        {
            get => pinNumberError;
            set
            {
                if (string.Equals(pinNumberError, value))
                    return;
                pinNumberError = value;
                OnPropertyChanged(nameof(PinNumberError));
            }
        }

        string verifyPinError;
        public string VerifyPinError
        {
            get => verifyPinError;
            set
            {
                if (string.Equals(verifyPinError, value))
                    return;
                verifyPinError = value;
                OnPropertyChanged(nameof(VerifyPinError));
            }
        }

        string activationCode;
        public string ActivationCode
        {
            get => activationCode;
            set
            {
                if (string.Equals(activationCode, value))
                    return;
                activationCode = value;
                OnPropertyChanged(nameof(ActivationCode));
            }
        }

        string activationCodeError;
        public string ActivationCodeError
        {
            get => activationCodeError;
            set
            {
                if (string.Equals(activationCodeError, value))
                    return;
                activationCodeError = value;
                OnPropertyChanged(nameof(ActivationCodeError));
            }
        }

        string enrollmentError;
        public string EnrollmentError
        {
            get => enrollmentError;
            set
            {
                if (string.Equals(enrollmentError, value))
                    return;
                enrollmentError = value;
                // ShowEnrollmentError is derived from this value, so both notifications are raised
                // to keep the bound error banner in step.
                OnPropertyChanged(nameof(ShowEnrollmentError));
                OnPropertyChanged(nameof(EnrollmentError));
            }
        }

        bool IsKiosk
        {
            get => _kioskService.IsKiosk;
        }

        public bool ShowEnrollmentError
        {
            get => !string.IsNullOrWhiteSpace(EnrollmentError);
        }

        public bool ShowActivationCodeEntry
        {
            get
            {
                // A missing setting (null) falls back to showing the activation code entry.
                return Settings.EnrollmentShowActivationCodeEntry?.ToBoolean() ?? true;
            }
        }

        public override async Task Submit()
        {
            // Stops before validation when there is no connection, so neither the scroll request
            // nor the terms popup happens offline.
            if (_kickbackApi.ToastIfNoInternet())
                return;

            ValidateAllFields();
            GetErrors();
            if (HasErrors)
            {
                // Sent only when validation fails, so the page can scroll to the first invalid
                // field; no registration is attempted.
                MessagingCenter.Send<object>(this, "ScrollToError");
                return;
            }

            await DisplayTermsAndConditions();
        }

        /// <summary>
        /// Registration is not started here. The popup's result comes back through OnNavigatedTo as
        /// the terms_accepted parameter.
        /// </summary>
        async Task DisplayTermsAndConditions()
        {
            var param = new NavigationParameters();
            param.Add("source", Settings.ExternalTermsUrl);
            await NavigationService.NavigateAsync("webPopup", param);
        }

        internal async Task<bool> Register()
        {
            try
            {
                UserDialogs.ShowLoading(Strings.EnrollProgressTitle);
                // The list is built once and passed by reference to CheckActivationCode, which
                // appends the activation code to it before UserService.Register sends it.
                var parameters = GatherEnrollmentParameters();

                // Card and activation code checks run only when the user said they have a card.
                // The || short-circuits, so the activation code is not checked when the card check
                // fails.
                if (CardNumber.IsRequired)
                {
                    if (!await CheckCardNumber() || !await CheckActivationCode(parameters))
                        return false;
                }

                // Program properties are refreshed before enrolling. A false result aborts without
                // setting EnrollmentError.
                if (!await _programPropertiesService.UpdateProperties())
                    return false;

                var result = await UserService.Register(parameters, _offersService);

                if (result.Response == UserServiceUIResponse.EnrollSucceeded)
                {
                    await _promoService.GetFeaturedPromo();
                    await UserService.GetUserAccountInfo();
                    UserService.GetAllOtherInfoForLoggedInUser();

                    return true;
                }

                // For these four responses EnrollmentError is left as is, which is null after
                // OnNavigatedTo clears it. For any other failure the service's message is shown in
                // the banner.
                if (result.Response != UserServiceUIResponse.PhoneVerificationRequired &&
                    result.Response != UserServiceUIResponse.DuplicatePhone &&
                    result.Response != UserServiceUIResponse.HttpException &&
                    result.Response != UserServiceUIResponse.CardNotRegistered)
                    EnrollmentError = result.ErrorMessage;

                return false;
            }
            catch (Exception ex)
            {
                await PageDialogService.DisplayAlertAsync(Strings.EnrollUnexpectedErrorTitle, ex.Message, Strings.GlobalOkButton);
                return false;
            }
            finally
            {
                // Runs on every exit path, including early returns and exceptions. It stores the
                // service's card number when nearby-offer notifications are on, otherwise an empty
                // string.
                Preferences.Set("CardForNotifyNearbyOffers", NotifyNearbyOffers ? UserService.CardNumber : "");
                UserDialogs.HideLoading();
            }
        }

        /// <summary>
        /// Only a CardNotRegistered response counts as a pass. Any other response fails; for
        /// HttpException no field error is recorded, and for the rest the service message is
        /// attached to the card field.
        /// </summary>
        internal async Task<bool> CheckCardNumber()
        {
            var result = await UserService.CheckCardNumber(CardNumber.Value);
            if (result.Response != UserServiceUIResponse.CardNotRegistered)
            {
                if (result.Response != UserServiceUIResponse.HttpException)
                {
                    AddError(nameof(CardNumber), result.ErrorMessage);
                    CardNumber.ErrorText = result.ErrorMessage;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true with no code needed when the card has none. If the card has one, the user's
        /// entry must be non-blank and must not be rejected as invalid. Any other HasActivationCode
        /// response throws, which Register turns into an alert.
        /// </summary>
        internal async Task<bool> CheckActivationCode(List<NameValue> parameters)
        {
            var hasResult = await UserService.HasActivationCode(CardNumber.Value);

            if (hasResult.Response == UserServiceUIResponse.NoActivationCode)
                return true;

            if (hasResult.Response != UserServiceUIResponse.ActivationCodeExists)
                throw new InvalidDataException("UserService.HasActivationCode returned an invalid response.");

            if (string.IsNullOrWhiteSpace(ActivationCode))
            {
                AddError(nameof(ActivationCode), Strings.ActivationCodeMissingError);
                ActivationCodeError = Strings.ActivationCodeMissingError;
                return false;
            }

            var checkResult = await UserService.CheckActivationCode(CardNumber.Value, ActivationCode);
            if (checkResult.Response == UserServiceUIResponse.ActivationCodeInvalid)
            {
                AddError(nameof(ActivationCode), Strings.ActivationCodeInvalidErrorMessage);
                ActivationCodeError = Strings.ActivationCodeInvalidErrorMessage;
                return false;
            }

            // Reached for any CheckActivationCode response other than ActivationCodeInvalid, so
            // the entered code is sent along with the enrollment.
            parameters.Add(new NameValue("ActivationCode", ActivationCode));

            return true;
        }

        public override void InitializeFields()
        {
            base.InitializeFields();
            // CardNumber is created only here. HaveCardSegmentSelected, ValidateAllFields and
            // Register dereference it, so this must have run first.
            CardNumber = new EnrollmentField<string>(nameof(CardNumber), Strings.EnrollCardNumberLabel, isRequired: true, validations: new KickbackCardValidator());
        }

        public override void ValidateAllFields()
        {
            ValidateEnrollmentField(CardNumber);
            // The explicit property names let HandleValidationResults route each PIN message into
            // its own error property.
            ValidateProperty(PinNumber, nameof(PinNumber));
            ValidateProperty(VerifyPin, nameof(VerifyPin));
            base.ValidateAllFields();
        }

        internal override void OnIsActive()
        {
            base.OnIsActive();

            AnalyticsService.TrackScreen("Enrollment Page", "EnrollmentPage.xaml");

            // Defaults the prefix to the first available option. It is null when Prefixes is null
            // or empty.
            Prefix.Value = Prefixes?.FirstOrDefault();

            // Kiosk callbacks are wired up only on iOS tablets. The card reader is registered only
            // when kiosk mode is already active.
            if (Device.Idiom == TargetIdiom.Tablet && Device.RuntimePlatform == Device.iOS)
            {
                _kioskService.RegisterGuidedAccessDidChangeNotification(GuidedAccessChanged);
                if (IsKiosk)
                    _kioskService.RegisterUniMagNotifications(ReceivedUniMagData);
            }
        }

        /// <summary>
        /// Called when guided access is switched. Entering kiosk mode clears any typed card number
        /// and starts listening to the reader; leaving it stops listening.
        /// </summary>
        public void GuidedAccessChanged()
        {
            if (Device.Idiom != TargetIdiom.Tablet || Device.RuntimePlatform != Device.iOS)
                return;

            if (IsKiosk)
            {
                CardNumber.Value = string.Empty;
                _kioskService.RegisterUniMagNotifications(ReceivedUniMagData);
            }
            else
                _kioskService.UnregisterUniMagObservers();
        }

        public void ReceivedUniMagData(string result)
        {
            // Takes the first run of digits that follows a non-digit character. For ";12345="
            // group 1 is "12345". For "123;456" the leading digits have no preceding non-digit, so
            // the result is "456".
            Regex regex = new Regex("[^0-9]([0-9]+)");
            Match match = regex.Match(result);
            if (match.Success)
            {
                var card = match.Groups[1].Value;
                CardNumber.Value = card;

                // The card is copied to the user service as well, which is the value Register
                // later stores for nearby-offer notifications.
                UserService.CardNumber = card;
            }
            else
            {
                // On a read with no digits, an error is shown and the reader is restarted so the
                // user can swipe again.
                PageDialogService.DisplayAlertAsync(Strings.CardEntrySwipeErrorTitle, Strings.CardEntrySwipeErrorMessage, Strings.GlobalOkButton);
                _kioskService.StartSwipe();
            }
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();

            if (Device.Idiom == TargetIdiom.Tablet || Device.RuntimePlatform != Device.iOS)
            {
                _kioskService.UnregisterGuidedAccessDidChangeObserver();
                if (IsKiosk)
                    _kioskService.UnregisterUniMagObservers();
            }
        }

        internal override List<NameValue> GatherEnrollmentParameters()
        {
            // Adds this screen's fields to the base parameters. BirthDate uses "yyyy-M-d", so 5
            // March 2001 becomes "2001-3-5", and a null date sends a null value.
            var parameters = base.GatherEnrollmentParameters();
            parameters.Add(new NameValue("PIN", PinNumber));
            parameters.Add(new NameValue("LastName", LastName.Value));
            parameters.Add(new NameValue("BirthDate", BirthDate.Value?.ToString("yyyy-M-d")));

            // The card number is sent when a card is required or the program uses unique phones,
            // with capitalized Prefix and Address1 keys. Otherwise the card is omitted and the
            // keys are lowercase.
            if (CardNumber.IsRequired || _programPropertiesService.IsUniquePhone)
            {
                parameters.AddRange(new List<NameValue>
                {
                    new NameValue("cardnumber", CardNumber.Value),
                    new NameValue("Prefix", Prefix.Value),
                    new NameValue("Address1", Address1.Value)
                });
            }
            else
            {
                parameters.AddRange(new List<NameValue>
                {
                    new NameValue("prefix", Prefix.Value),
                    new NameValue("address1", Address1.Value)
                });
            }

            return parameters;
        }

        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Only a true terms_accepted value triggers registration. Other navigations to this
            // page just run the base handling.
            if (parameters.TryGetValue<bool>("terms_accepted", out var terms) && terms)
            {
                EnrollmentError = null;

                if (await Register())
                    await NavigationService.NavigateAsync("/main/navigation/dashboard");
            }
        }

        /// <summary>
        /// The base handling runs first. The first validation message, or null when the list is
        /// empty, is then mirrored into the PIN error properties the page binds to.
        /// </summary>
        protected override void HandleValidationResults(List<ValidationResult> validationResults, string propertyName = "")
        {
            base.HandleValidationResults(validationResults, propertyName);
            if (propertyName == nameof(PinNumber))
                PinNumberError = validationResults.FirstOrDefault()?.ErrorMessage;
            if (propertyName == nameof(VerifyPin))
                VerifyPinError = validationResults.FirstOrDefault()?.ErrorMessage;
        }
    }
}
