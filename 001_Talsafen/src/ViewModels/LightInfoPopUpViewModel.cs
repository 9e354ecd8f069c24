/*
 * View model for a popup that collects either a short enrollment form or a short login form,
 * chosen by the "destination" navigation parameter. InitializeAsync fills CustomFields, the list
 * of EnrollmentField entries the view binds to, and adds their validators. Submit validates those
 * fields, then either logs in straight away or opens a terms web popup. When the terms page
 * returns "terms_accepted", OnNavigatedTo calls RegisterLight. CardNumberField is shared by
 * initialization, submission, registration and the kiosk card-swipe handlers, and it stays null
 * until InitializeAsync assigns it. OnAppearing and OnDisappearing subscribe to and drop kiosk
 * notifications.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Text.RegularExpressions;
using KickbackValidations;
using Acr.UserDialogs;
using FFImageLoading.Forms;
using Talsafen.Api;
using Talsafen.Exceptions;
using Talsafen.Extensions;
using Talsafen.Models;
using Talsafen.Resx;
using Talsafen.Services;
using Talsafen.Validation;
using Xamarin.Forms;
using PanCardView.Extensions;
using Prism.Services;
using Xamarin.Essentials.Interfaces;
using Prism.Navigation;
using System.ComponentModel.DataAnnotations;

namespace Talsafen.ViewModels
{
    public class LightInfoPopUpViewModel : ViewModelBase, IInitializeAsync
    {
        IUserDialogs _userDialogs;
        IUserService _userService;
        IOffersService _offersService;
        IPromoService _promoService;
        IKickbackApi _api;
        IKioskService _kioskService;
        IProgramPropertiesService _programPropertiesService;

        /// <summary>
        /// Assigned in InitializeAsync in every enrollment and in the "cardnumber" and "unified"
        /// login modes. In unified mode its name is "cardorphone". In the phone, mobile or
        /// unrecognised login modes it stays null, which IsKiosk and the swipe handlers check for.
        /// </summary>
        public EnrollmentField<string> CardNumberField;

        public LightInfoPopUpViewModel(IPreferences preferences, IUserService userService, IUserDialogs userDialogs, INavigationService navigationService,
                                IPageDialogService pageDialogService, IDeviceService deviceService,
                                       IAnalyticsService analyticsService,IClubsService clubsService, IOffersService offersService, IPromoService promoService, IKickbackApi api, IKioskService kioskService, IProgramPropertiesService programPropertiesService)
                                : base (navigationService, pageDialogService, deviceService, analyticsService)
        {
			// Both commands are created once here and are never replaced afterwards.
			SubmitCommand = new Command(Submit);
            ForgotPinCommand = new Command(OnForgotPinCommand);

            _userDialogs = userDialogs;
            _userService = userService;
            _offersService = offersService;
            _promoService = promoService;
            _api = api;
            _kioskService = kioskService;
            _programPropertiesService = programPropertiesService;
        }

        ICommand _submitCommand;
        public ICommand SubmitCommand { get => _submitCommand; private set => SetProperty(ref _submitCommand, value); }

        ICommand _forgotPinCommand;
        public ICommand ForgotPinCommand { get => _forgotPinCommand; private set => SetProperty(ref _forgotPinCommand, value); }

        bool _isEnroll;
        public bool IsEnroll { get => _isEnroll; set
            {
                if (_isEnroll == value)
                    return;
                SetProperty(ref _isEnroll, value);
                // AllowCardNumberForEnrollment is computed from IsEnroll, so the view has to be
                // told that it changed too.
                OnPropertyChanged(nameof(AllowCardNumberForEnrollment));
            } }
        
        public bool AllowCardNumberForEnrollment => IsEnroll && Resx.Settings.AllowCardNumberForEnrollment.ToBoolean();

        /// <summary>
        /// Parsed from a comma-separated resource string. InitializeAsync uses the first entry as
        /// the default value of the Country field.
        /// </summary>
        public List<string> Countries { get; } = Strings.CountryList.Split(',').ToList();

        private bool _haveCardSegmentSelected = false;
        /// <summary>
        /// Only matters in enrollment mode, where the card field starts hidden and not required.
        /// Turning the segment on shows the card field and makes it required. Submit and
        /// RegisterLight then stop skipping it.
        /// </summary>
        public bool HaveCardSegmentSelected
        {
            get => _haveCardSegmentSelected;
            set 
            {
                if (_haveCardSegmentSelected == value)
                    return;
                SetProperty(ref _haveCardSegmentSelected, value);
                // A change made before InitializeAsync creates CardNumberField is not copied onto
                // the field later.
                if (CardNumberField != null && IsEnroll)
                {
                    CardNumberField.IsHidden = !HaveCardSegmentSelected;
                    CardNumberField.IsRequired = HaveCardSegmentSelected;
                }
            }
        }

        private bool IsKiosk => _kioskService.IsKiosk && CardNumberField != null;

        /// <summary>
        /// Reads the comma-separated CardLengths setting. For "16,19", MinCardLength is 16 and
        /// MaxCardLength is 19 + 19/4 - 1 = 22 with integer division, which allows one extra
        /// character per full group of four digits, less one.
        /// </summary>
        void UpdateCardLengthsFromSettings()
        {
            try
            {
                // update CardLengths
                var cardLengths = Resx.Settings.CardLengths.Split(',').ToList().ConvertAll(int.Parse);
                if (cardLengths.Any())
                {
                    MinCardLength = cardLengths.Min();
                    MaxCardLength = cardLengths.Max() + cardLengths.Max() / 4 - 1;
                }
            }
            catch (InvalidCastException)
            {

            }
        }

        string _submitText;
        public string SubmitText { get => _submitText; set => SetProperty(ref _submitText, value); }


        /// <summary>
        /// Both lengths keep their default of 16 until UpdateCardLengthsFromSettings runs.
        /// </summary>
        int _minCardLength = 16;
        public int MinCardLength
        {
            get
            {
                return _minCardLength;
            }
            set
            {
                if (_minCardLength == value)
                    return;
                SetProperty(ref _minCardLength, value);
            }
        }

        int _maxCardLength = 16;
        public int MaxCardLength
        {
            get
            {
                return _maxCardLength;
            }
            set
            {
                if (_maxCardLength == value)
                    return;
                SetProperty(ref _maxCardLength, value);
            }
        }


        /// <summary>
        /// Starts as the US state list. The Country field's handler swaps in the province list for
        /// any country other than "USA".
        /// </summary>
        List<StateAbbreviation> _states = StateList.States;
        public List<StateAbbreviation> States
        {
            get
            {
                return _states;
            }
            set
            {
                if (Equals(States, value))
                    return;
                SetProperty(ref _states, value);
            }
        }

        ObservableCollection<EnrollmentField> _customFields;
        public ObservableCollection<EnrollmentField> CustomFields
        {
            get
            {
                return _customFields;
            }
            set
            {
                if (Equals(CustomFields, value))
                    return;
                SetProperty(ref _customFields, value);
            }
        }

        public async Task InitializeAsync(INavigationParameters parameters)
        {
            if (!parameters.TryGetValue("destination", out string title)) throw new CodeFlowCrashException("LightInfoPopupPage was navigated to with out NavigationParameterKey.TITLE ", ExceptionType.InvalidCodeFlow);
            // Any title other than the enroll button text puts the popup in login mode. SubmitText
            // reuses the title as the button label.
            IsEnroll = title == Strings.EnrollSubmitButton;
            SubmitText = title;

            if (IsEnroll)
            {
                var enrollFields = await _userService.GetCustomEnrollmentFields();
                // Only fields flagged IsLight are kept from the full enrollment field list.
                CustomFields = new ObservableCollection<EnrollmentField>(enrollFields.Where(e => e.IsLight));
                // The card field is inserted at index 0 before the loop, so the switch also visits
                // it. Card lengths are read first so its MinLength uses the configured minimum.
                // IsEnroll is always true here, so the initial value is always empty.
                UpdateCardLengthsFromSettings();
                CustomFields.Insert(0, CardNumberField = new EnrollmentField<string>("cardnumber", Strings.EnrollCardNumberLabel, true, false, new[] { new MinLengthAttribute(MinCardLength) { ErrorMessage = Strings.CardEntryNumberLengthsError.Replace("{num}", Resx.Settings.CardLengths) } }, null, (!IsEnroll) ? _userService.CardNumber : ""));
                // Each field's error text is cleared first. The switch then adds validators by
                // field name, or replaces the entry with a typed field.
                for (int i = 0; i < CustomFields.Count; i++)
                {
                    CustomFields[i].ErrorText = null;
                    switch (CustomFields[i].Name)
                    {
                        case "BirthDate":
                            // The replacement keeps only name, label, hidden and required flags,
                            // so any validators or values on the original entry are dropped. The
                            // same holds for State below.
                            CustomFields[i] = new EnrollmentField<DateTime?>(CustomFields[i].Name, CustomFields[i].Label, CustomFields[i].IsHidden, CustomFields[i].IsRequired);
                            break;
                        case "State":
                            CustomFields[i] = new EnrollmentField<StateAbbreviation>(CustomFields[i].Name, CustomFields[i].Label, CustomFields[i].IsHidden, CustomFields[i].IsRequired);
                            break;
                        case "Country":
                            // A Country entry that is not a string field gets no handler and no
                            // default. The continue skips only the rest of this entry's handling.
                            if (!(CustomFields[i] is EnrollmentField<string> countriesField))
                                continue;
                            // The handler looks up the State field in CustomFields when it runs,
                            // not when it is attached. It therefore finds the typed State
                            // replacement, unless State comes after Country and has not been
                            // replaced yet when the handler first fires.
                            countriesField.OnValueChanged = (EnrollmentField<string> field) => {
                                if (field.Value == "USA")
                                {
                                    States = StateList.States;
                                }
                                else
                                {
                                    States = StateList.Provinces;
                                }
                                // have to access this prop on new list.  IE "CustomFields" for VMs can't be more dynamic than the object they are associated with

                                if (CustomFields.FirstOrDefault(f => f.Name == "State") is EnrollmentField<StateAbbreviation> stateField)
                                {
                                    stateField.Value = null;
                                }
                            };
                            // Defaults to the first country in Countries.
                            countriesField.Value = Countries?.FirstOrDefault();
                            break;
                        case "phone":
                        // Phone and mobile fields share the same phone validator.
                        case "mobile":
                            CustomFields[i].Validators.Add(new PhoneValidatorAttribute());
                            break;
                        case "Email":
                            CustomFields[i].Validators.Add(new EmailValidator());
                            break;
                        case "Zip":
                            // The validator gets the field label, for its messages, and the
                            // AllowCanada setting.
                            CustomFields[i].Validators.Add(new ZipCodeValidator(CustomFields[i].Label, Resx.Settings.AllowCanada.ToBoolean()));
                            break;
                        case "FirstName":
                        case "LastName":
                            CustomFields[i].Validators.Add(new SpecialCharacterValidator());
                            break;
                    }
                }
            }
            else
            {
                CustomFields = new ObservableCollection<EnrollmentField>();

                // Adds exactly one identifier field, prefilled from the stored user data. Any
                // other value of the setting adds no identifier field at all.
                switch (Resx.Settings.LightLogInFieldForID)
                {
                    case "cardnumber":
                        UpdateCardLengthsFromSettings();
                        // In login mode the card field is visible and required, unlike the hidden,
                        // optional enrollment version.
                        CustomFields.Add(CardNumberField = new EnrollmentField<string>("cardnumber", Strings.EnrollCardNumberLabel, false, true, new[] { new MinLengthAttribute(MinCardLength) { ErrorMessage = Strings.CardEntryNumberLengthsError.Replace("{num}", Resx.Settings.CardLengths) } }, null, _userService.CardNumber));
                        break;
                    case "phone":
                        CustomFields.Add(new EnrollmentField<string>("phone", Strings.PersonalInfoPhoneNumberLabel, false, true, new[] { new PhoneValidatorAttribute() }, null, _userService.Phone));
                        break;
                    case "mobile":
                        CustomFields.Add(new EnrollmentField<string>("mobile", Strings.PersonalInfoMobileLabel, false, true, new[] { new PhoneValidatorAttribute() }, null, _userService.Mobile));
                        break;
                    case "unified":
                        // Prefers Mobile, then Phone, then CardNumber, and falls back to an empty
                        // string. For example, an empty Mobile and a set Phone gives the Phone
                        // value.
                        var currentId = string.IsNullOrEmpty(_userService.Mobile) ? string.IsNullOrEmpty(_userService.Phone) ? string.IsNullOrEmpty(_userService.CardNumber) ? "" : _userService.CardNumber : _userService.Phone : _userService.Mobile;
                        CustomFields.Add(CardNumberField = new EnrollmentField<string>("cardorphone", Strings.CardEntryCardNumberHint, false, true, new[] { new CardOrPhoneValidator() }, null, currentId));
                        break;
                }

                // Any setting other than "FirstName" produces a LastName field.
                if (Resx.Settings.LightLogInFieldForName == "FirstName")
                {
                    CustomFields.Add(new EnrollmentField<string>("FirstName", Strings.PersonalInfoFirstNameLabel, false, true, new[] { new SpecialCharacterValidator() }, null, _userService.FirstName));
                }
                else
                {
                    CustomFields.Add(new EnrollmentField<string>("LastName", Strings.PersonalInfoLastNameLabel, false, true, new[] { new SpecialCharacterValidator() }, null, _userService.LastName));
                }
            }
            // The PIN field is added in both modes, after all other fields except verifyPin. Login
            // relies on finding it by name to show credential errors.
            var pinField = new EnrollmentField<string>("PIN", Strings.PersonalInfoPinLabel, false, true, null, null);
            if (IsEnroll)
            {
                // Minimum PIN length applies only to enrollment: 6 characters with strict
                // requirements, 4 otherwise. Login accepts any non-empty PIN.
                if (Resx.Settings.UseStrictPasswordRequirements.ToBoolean())
                {
                    pinField.Validators.Add(new MinLengthAttribute(6) { ErrorMessage = pinField.Label + " must be at least 6 characters" });
                }
                else
                {
                    pinField.Validators.Add(new MinLengthAttribute(4) { ErrorMessage = pinField.Label + " must be at least 4 characters" });
                }
            }
            CustomFields.Add(pinField);
            if (IsEnroll)
            {
                // Has no validators of its own beyond required. Submit checks that it matches the
                // PIN.
                CustomFields.Add(new EnrollmentField<string>("verifyPin", Strings.PersonalInfoReenterPinLabel, false, true, null, null));
            }
        }

        async void Submit()
        {
            // Does nothing when the device is offline.
            if (_api.ToastIfNoInternet(false))
            {
                return;
            }

            // Every field is validated before anything is sent. Errors collect in the base class's
            // error store, which HasErrors reads below.
            foreach (var field in CustomFields)
            {
                if (field.Name == "cardnumber" && IsEnroll && !HaveCardSegmentSelected)
                {
                    // No need to verify card # data because it will be empty
                    continue;
                }
                ValidateEnrollmentField(field);
                // verify password match
                if (field.Name == "verifyPin" && string.IsNullOrWhiteSpace(field.ErrorText))
                {
                    var pin = CustomFields.FirstOrDefault(f => f.Name == "PIN")?.GetValue()?.ToString();
                    var pin2 = field.GetValue()?.ToString();
                    if (pin != pin2)
                    {
                        field.ErrorText = "The passwords must match.";
                        AddError("VerifyPin", "The passwords must match");
                    }
                }
            }
            if (HasErrors)
            {
                return;
            }

            if (IsEnroll)
            {
                // Enrollment does not register here. It shows the external terms page, and
                // registration continues in OnNavigatedTo once terms are accepted.
                var parameters = new NavigationParameters()
                {
                    { "source", Resx.Settings.ExternalTermsUrl }
                };
                AnalyticsService.TrackScreen("Light Info Popup Page", "LightInfoPopupPage.xaml");
                await NavigationService.NavigateAsync("webPopup", parameters);
            }
            else
            {
                // The loading indicator wraps the whole login, including the navigation Login
                // performs.
                _userDialogs.ShowLoading(Strings.CardEntryProgressMessage);
                await Login();
                _userDialogs.HideLoading();
            }
        }

        public async void OnForgotPinCommand(object parameter)
        {
            if (_api.ToastIfNoInternet(false))
            {
                return;
            }
            // Picks the first identifier field by name fragment. That is the card field at index 0
            // when enrolling and "cardorphone" in unified login mode. Phone or mobile login fields
            // also match.
            if (!(CustomFields.FirstOrDefault(f => f.Name.Contains("card") || f.Name.Contains("phone") || f.Name.Contains("mobile")) is EnrollmentField<string> phoneOrCardField))
            {
                throw new CodeFlowCrashException("Unable to parse card or phone number", ExceptionType.InvalidCodeFlow);
            }

            ValidateEnrollmentField(phoneOrCardField);
            // Errors are stored under the name with its first letter capitalised, for example
            // "cardorphone" becomes "Cardorphone".
            if (GetErrors(phoneOrCardField.Name.FirstLetterToUpper()).Cast<object>().Count() > 0)
            {
                await PageDialogService.DisplayAlertAsync(Strings.GlobalErrorTitle, "Please enter a valid phone number to reset your password", Strings.GlobalOkButton);
                return;
            }
            var userProvidedId = phoneOrCardField.Value;
            var regex = new Regex(@"[^0-9+x]");
            // Removes every character except digits, '+' and 'x'. If exactly ten remain, the input
            // is treated as a phone number; for example, "(555) 123-4567" gives "5551234567". That
            // phone number is exchanged for a card number before the reset link is sent.
            if (regex.Replace(phoneOrCardField.Value, "").Length == 10)
            {
                var response = await _api.CardFromPhone(userProvidedId);
                if (!response.Succeeded)
                {
                    // A failed lookup shows an alert only when it carried no HTTP exception.
                    if (response.HttpException == null)
                    {
                        await PageDialogService.DisplayAlertAsync(Strings.GlobalErrorTitle, "Unable to send reset password link using that phone number.", Strings.GlobalOkButton);
                    }
                    return;
                }

                userProvidedId = response.Data.CardNumber;
            }

            _userDialogs.ShowLoading("");
            // Sent with the card number resolved from the phone, or with the raw entered value
            // otherwise.
            var pinResetResponse = await _api.SendResetPinLink(userProvidedId);
            _userDialogs.HideLoading();
            if (pinResetResponse.StatusCode == KickbackStatusCode.Success)
            {
                await PageDialogService.DisplayAlertAsync("Reset password link sent.", Strings.PasswordResetMessage, Strings.GlobalOkButton);
            }
            else if (pinResetResponse.HttpException == null)
            {
                await PageDialogService.DisplayAlertAsync("Unable to send reset password link.", pinResetResponse.Message, Strings.GlobalOkButton);
            }
        }

        public async Task<bool> Login()
        {
			List<NameValue> loginParameters = new List<NameValue>();
			// Each field becomes a name/value pair, with null values sent as empty strings. The
			// unified field is sent as "mobile" or "cardnumber" using the same ten-character rule
			// as OnForgotPinCommand.
			foreach (EnrollmentField field in CustomFields)
			{
				if (field.Name == "cardorphone")
				{
					if (field is EnrollmentField<string> cardOrPhone)
					{
						var regex = new Regex(@"[^0-9+x]");
						if (regex.Replace(cardOrPhone.Value, "").Length == 10)
						{
							loginParameters.Add(new NameValue("mobile", cardOrPhone.Value));
						}
						else
						{
							loginParameters.Add(new NameValue("cardnumber", cardOrPhone.Value));
						}
					}
				}
				else
				{
					loginParameters.Add(new NameValue(field.Name, (field.GetValue() ?? "").ToString()));
				}
			}
            var loginResult = await _userService.Login(loginParameters, _offersService, true);

            if (loginResult.Response != UserServiceUIResponse.LoginSucceeded)
            {
                // Bad credentials clear the stored password and show the error under the PIN
                // field, leaving the popup open for another try.
                if (loginResult.Response == UserServiceUIResponse.ValidateCredentialsFailed)
                {
                    // Handle invalid error
                    // clear pw
                    _userService.Password = "";

                    if (!(CustomFields.FirstOrDefault(f => f.Name == "PIN") is EnrollmentField<string> pinField))
                    {
                        throw new CodeFlowCrashException("An unexpected error occurred", ExceptionType.InvalidCodeFlow);
                    }
                    pinField.ErrorText = loginResult.ErrorMessage;
                }
                else if (loginResult.Response != UserServiceUIResponse.PhoneVerificationRequired &&
                         loginResult.Response != UserServiceUIResponse.HttpException)
                {
                    await NavigationService.GoBackAsync();
                    NavigationService.ShowPopup(Strings.LoginLoginButton + " Status", loginResult.ErrorMessage, Strings.GlobalOkButton);
                }
                return false;
            }
            // On success, the account info and featured promo are refreshed before the popup
            // closes. Extra data loads only if the user service reports a logged-in user.
            AnalyticsService.SetUserProperty("card_number", _userService.CardNumber);
            await _userService.GetUserAccountInfo();
            await _promoService.GetFeaturedPromo();

            await NavigationService.GoBackAsync();


            if (_userService.IsLoggedIn)
            {
                await _userService.GetAllOtherInfoForLoggedInUser();
            }

            return true;
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Acts only on an explicit true "terms_accepted" value. It goes back once, then
            // registers, and on success navigates to the dashboard by absolute path, which in
            // Prism resets the navigation stack.
            if (parameters.TryGetValue("terms_accepted", out bool didAcceptTerms) && didAcceptTerms)
            {
                await NavigationService.GoBackAsync();

                // Complete registration
                if (await RegisterLight())
                {
                    await NavigationService.NavigateAsync("/main/navigation/dashboard");
                }
            }
        }


        internal async Task<bool> RegisterLight()
        {
			List<NameValue> registerParameters = new List<NameValue>();
			foreach (var field in CustomFields)
			{
				// The PIN confirmation is never sent. The enrollment card field is skipped while
				// it is not required, that is, while the card segment is not selected.
				if (field.Name == "verifyPin")
				{
					continue;
				}
                else if (field.Name == "cardnumber" && IsEnroll && !field.IsRequired)
                {
                    continue;
                }
				if (field.Name == "mobile")
				{
					// The mobile value is also stored on the user service before registering.
					_userService.Mobile = field.GetValue()?.ToString() ?? "";
				}
				registerParameters.Add(new NameValue(field.Name, (field.GetValue() ?? "").ToString()));
			}

			// FirstName and LastName are always sent, as empty strings when the form lacks them.
			if (!registerParameters.Any(f => f.Name == "FirstName"))
			{
                registerParameters.Add(new NameValue("FirstName", ""));
			}
			if (!registerParameters.Any(f => f.Name == "LastName"))
			{
				registerParameters.Add(new NameValue("LastName", ""));
			}


            // A required card must first be confirmed unregistered. The program properties update
            // must also succeed before Register is called, and either failure stops registration.
            if (CardNumberField.IsRequired)
            {
                if (!await CheckCardNumber())
                {
                    return false;
                }
            }

            if (!await _programPropertiesService.UpdateProperties())
            {
                return false;
            }

			var registerResponse = await _userService.Register(registerParameters, _offersService);

			if (registerResponse.Response == UserServiceUIResponse.EnrollSucceeded)
			{
				await _promoService.GetFeaturedPromo();
                await _userService.GetUserAccountInfo();
                await _userService.GetAllOtherInfoForLoggedInUser();
                return true;
			}
			else if (registerResponse.Response != UserServiceUIResponse.PhoneVerificationRequired &&
					 registerResponse.Response != UserServiceUIResponse.DuplicatePhone &&
					 registerResponse.Response != UserServiceUIResponse.HttpException &&
                     registerResponse.Response != UserServiceUIResponse.CardNotRegistered)
			{
                NavigationService.ShowPopup("Unexpected Registration error.", registerResponse.ErrorMessage);
            }
			return false;
		}

        public override void OnAppearing()
        {
            base.OnAppearing();

            // Only iOS tablets subscribe. Swipe notifications need kiosk mode and an existing card
            // field.
            if (Device.Idiom == TargetIdiom.Tablet && Device.RuntimePlatform == Device.iOS)
            {
                _kioskService.RegisterGuidedAccessDidChangeNotification(GuidedAccessChanged);
                if (IsKiosk)
                {
                    _kioskService.RegisterUniMagNotifications(ReceivedUniMagData);
                }
            }
        }

        public void GuidedAccessChanged()
        {
            if (Device.Idiom == TargetIdiom.Tablet && Device.RuntimePlatform == Device.iOS)
            {
                // On entering kiosk mode the card field is cleared and swipes are listened for.
                // Leaving kiosk mode stops listening.
                if (IsKiosk)
                {
                    if (CardNumberField == null)
                    {
                        PageDialogService.DisplayAlertAsync("Unable to start Kiosk Mode", "An unknown error has occured", Strings.GlobalOkButton);
                        return;
                    }
                    CardNumberField.Value = string.Empty;
                    _kioskService.RegisterUniMagNotifications(ReceivedUniMagData);
                }
                else
                {
                    _kioskService.UnregisterUniMagObservers();
                }
            }
        }

        public void ReceivedUniMagData(string result)
        {
            // Captures the first run of digits that follows a non-digit. For example,
            // ";1234567890?" gives "1234567890". Input made only of digits has no preceding
            // non-digit, so it does not match.
            var regex = new Regex(@"[^0-9]([0-9]+)");
            var match = regex.Match(result);
            if (match.Success)
            {
                var cardNumber = match.Groups[1].Value;
                if (CardNumberField == null)
                {
                    PageDialogService.DisplayAlertAsync("Unable to populate card number", "", Strings.GlobalOkButton);
                    return;
                }
                // The swiped number goes both into the form and into the stored user card number.
                CardNumberField.Value = cardNumber;
                _userService.CardNumber = cardNumber;
            }
            else
            {
                // On an unreadable swipe the user is alerted and a new swipe is started.
                PageDialogService.DisplayAlertAsync(Strings.CardEntrySwipeErrorTitle, Strings.CardEntrySwipeErrorMessage, Strings.GlobalOkButton);
                _kioskService.StartSwipe();
            }
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();

            // Drops the guided-access observer, and also the swipe observers while in kiosk mode.
            if (Device.Idiom == TargetIdiom.Tablet || Device.RuntimePlatform != Device.iOS)
            {
                _kioskService.UnregisterGuidedAccessDidChangeObserver();
                if (IsKiosk)
                {
                    _kioskService.UnregisterUniMagObservers();
                }
            }
        }

		internal async Task<bool> CheckCardNumber()
		{
			UserServiceResponse response = await _userService.CheckCardNumber(CardNumberField.Value);
			// Succeeds only when the server reports the card as not yet registered. Any other
			// answer fails, and its message is shown on the card field unless it was an HTTP
			// exception.
			if (response.Response != UserServiceUIResponse.CardNotRegistered)
			{
				if (response.Response != UserServiceUIResponse.HttpException)
				{
					AddError("CardNumberField", response.ErrorMessage);
					CardNumberField.ErrorText = response.ErrorMessage;
				}
				return false;
			}
			return true;
		}
	}
}
