/*
 * Keeps the signed-in member's profile and carries out the account requests: card checks,
 * activation codes, login, enrollment, profile updates, account info, balance, transactions, age
 * verification and phone confirmation. Profile fields live in secure storage (PIN, names, mobile,
 * codes, token), in preferences (address, city, state, registered card) or only in memory. The
 * request methods write results back through ClearAllData and UpdatePropertiesFromParams. Register
 * and Update rewrite the caller's name/value list in place (gender, flag1, 0/1 opt-ins) before
 * sending it. Login and enrollment can end in a code popup whose submit handler confirms the
 * phone, signs in and loads balance and clubs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Talsafen.Api;
using Talsafen.Extensions;
using Talsafen.Helpers;
using Talsafen.Models;
using Talsafen.ViewModels;
using Prism.Navigation;
using Prism.Services;
using Plugin.Geofence;
using Xamarin.Forms;
using Talsafen.Api.Responses;
using Talsafen.Converters;
using Talsafen.Exceptions;
using Xamarin.Essentials.Interfaces;
using Xamarin.Essentials;


namespace Talsafen.Services
{
    /// <summary>
    /// The instance holds state that exists only in memory and lasts as long as the object: the
    /// age-check request time, the restricted-offers latch, the cached address fields and the
    /// cached enrollment fields.
    /// </summary>
    public class UserService : IUserService
    {
        #region IsLoggedIn/Popup
        /// <summary>
        /// Read straight from the API object, so it changes as soon as login succeeds there; Logout
        /// clears it by writing _kickbackApi.IsLoggedIn directly.
        /// </summary>
        public bool IsLoggedIn => _kickbackApi.IsLoggedIn;

        /// <summary>
        /// Returns true after showing a popup when nobody is logged in, and returns false with no
        /// popup when a member is logged in, so callers can write "if (ShowPopUpOnNotLoggedIn())
        /// return;".
        /// </summary>
        public bool ShowPopUpOnNotLoggedIn(bool goHomeAfterPopUp = false)
        {
            if (!this.IsLoggedIn)
            {

                // The message is built from three resource strings: the enrollment text, then
                // "Please" with the sign-up button label, then "or" with the login button label.
                // Renaming those buttons therefore changes this sentence too. The title is left
                // empty.
                _navigationService.ShowPopup(Resx.Strings.EnrollmentRequiredText+"\n\nPlease "+
                                                Resx.Strings.LoginSignUpButtonText +"\n or " +
                                                Resx.Strings.LoginLoginButton, "", Resx.Strings.GlobalOkButton,
                       (x) => {
                           // Pops the popup page. This call is not awaited, so GoHome and the
                           // message below start straight after it.
                           _navigationService.GoBackAsync();
                           
                           if (goHomeAfterPopUp)
                           {
                                     _navigationService.GoHome();
                           }
                           // The sender is typed as object and the argument as int, so a
                           // subscriber must subscribe with those same type arguments and the
                           // message name "ScrollUpResetShownOffers" to receive it.
                           MessagingCenter.Send(this as Object, "ScrollUpResetShownOffers", 0);

                       }
                     );



            }

            // The popup does not block, so this is the login state right after the popup was
            // queued, not after the user closes it.
            return !this.IsLoggedIn;
        }

        public bool IsLoggedInWithWarning { get; }
        #endregion

        #region AgeVerification
        /// <summary>
        /// Returns labels for the profile data still missing before restricted offers may show, and
        /// an empty list means they may. If age is already verified, or UseAgeVerification is off,
        /// the list is empty and the latch is not touched. Once a check finds nothing missing,
        /// _isShowRestrictedAlowed stays true for the life of this instance, and later calls return
        /// empty without checking again.
        /// </summary>
        public List<string> CheckIsShowRestrictedAllowed()
        {
            List<string> missingRestrictedInfo = new List<string>();

            if (this._isShowRestrictedAlowed)
                return missingRestrictedInfo;

            if (this.IsAgeVerifiedOrNoVerification)
                return missingRestrictedInfo;

            // The opt-in value still equals NotRestricted, which is the value ClearAllData and the
            // account fetch start from before any opt-in flag is ORed in.
            if (AlcoholTobaccoOptIns == OffersFilterFlag.NotRestricted)
                missingRestrictedInfo.Add("Alcohol and/or tobacco opt-in");

            if (!BirthDate.HasValue)
                missingRestrictedInfo.Add("Birth Date");

            if (String.IsNullOrWhiteSpace(FirstName))
                missingRestrictedInfo.Add("First Name");

            if (String.IsNullOrWhiteSpace(LastName))
                missingRestrictedInfo.Add("Last Name");

            if (String.IsNullOrWhiteSpace(Address))
                missingRestrictedInfo.Add("Address");

            if (String.IsNullOrWhiteSpace(City))
                missingRestrictedInfo.Add("City");

            if (String.IsNullOrWhiteSpace(State))
                missingRestrictedInfo.Add("State");

                        // The phone is required only when the AgeVerificationRequireMobile setting
                        // reads true. IsNullOrEmpty is used here, so a mobile of only spaces
                        // counts as present, while the other fields use IsNullOrWhiteSpace.
                        if(String.IsNullOrEmpty(Mobile) && Resx.Settings.AgeVerificationRequireMobile.ToBoolean())
                missingRestrictedInfo.Add("Phone Number");

            // Latches the result; see the method comment for why later calls then skip every
            // check.
            _isShowRestrictedAlowed = !missingRestrictedInfo.Any();
            return missingRestrictedInfo;

        }

        /// <summary>
        /// Checks a submitted form list rather than the stored profile, and uses the form's key
        /// names ("Address1", "mobile"/"phone"). It returns labels worded the same as
        /// CheckIsShowRestrictedAllowed. Last name and birth date are checked only when the caller
        /// asks for them.
        /// </summary>
        public List<string> CheckForMissingAgeVerificationRequirements(List<NameValue> parameters, bool requireLastName, bool requireBirthDate)
        {
            List<string> missingInfo = new List<string>();

            var requirePhone = Resx.Settings.AgeVerificationRequireMobile.ToBoolean();

            // Collects the names of the entries that count as answered; the checks below only test
            // membership in this set.
            HashSet<string> valueNamesWithValue = new HashSet<string>();
            foreach (NameValue nameValue in parameters)
            {
                // A "0" for either opt-in counts as answered, because declining is still an
                // answer. Other entries count only when they are not blank. For example,
                // alcohol_offers "0" with tobacco_offers " " puts only alcohol_offers in the set,
                // which still satisfies the opt-in check.
                if ((nameValue.Name == "alcohol_offers" || nameValue.Name == "tobacco_offers") && nameValue.Value == "0")
                {
                    valueNamesWithValue.Add(nameValue.Name);
                }
                else if (!String.IsNullOrWhiteSpace(nameValue.Value))
                {
                    valueNamesWithValue.Add(nameValue.Name);
                }
            }

            // One opt-in entry is enough; the label is added only when both are absent or blank.
            if (!valueNamesWithValue.Contains("alcohol_offers") && !valueNamesWithValue.Contains("tobacco_offers"))
                missingInfo.Add("Alcohol and/or tobacco opt-in");

            if (!valueNamesWithValue.Contains("BirthDate") && requireBirthDate)
                missingInfo.Add("Birth Date");

            if (!valueNamesWithValue.Contains("FirstName"))
                missingInfo.Add("First Name");

            if (!valueNamesWithValue.Contains("LastName") && requireLastName)
                missingInfo.Add("Last Name");

            if (!valueNamesWithValue.Contains("Address1"))
                missingInfo.Add("Address");

            if (!valueNamesWithValue.Contains("City"))
                missingInfo.Add("City");

            if (!valueNamesWithValue.Contains("State"))
                missingInfo.Add("State");

            // Either "mobile" or "phone" satisfies the requirement, and it applies only when the
            // mobile setting is on.
            if (!valueNamesWithValue.Contains("mobile") && !valueNamesWithValue.Contains("phone") && requirePhone )
                missingInfo.Add("Phone Number");

            return missingInfo;
        }

        #endregion


        /// <summary>
        /// Always "1" to "31", whatever the month; checking the day against the month is left to
        /// whoever parses the result.
        /// </summary>
        public string[] DayValues { get; } = Enumerable.Range(1, 31).Select((x) => x.ToString()).ToArray();


        /// <summary>
        /// Computed once when the service is built, newest year first, down to 1900. For a current
        /// year Y there are Y - 1899 entries, so the list is fixed until the app restarts.
        /// </summary>
        public string[] YearValues { get; } = Enumerable.Range(1900, DateTime.Now.Year - 1900 + 1).Reverse().Select((x) => x.ToString()).ToArray();


        private IKickbackApi _kickbackApi;
        private ISecureStorage _secureStorage;
        private IAgeVerificationApi _ageVerificationApi;
        private IPageDialogService _pageDialogService;
        private IAnalyticsService _analyticsService;
        private IPreferences _preferences;
        private INavigationService _navigationService;
        private IClubsService _clubsService;
        private IPromoService _promoService;
        private IProgramPropertiesService _programPropertiesService;
        private IGeofencingService _geofencingService;

        /// <summary>
        /// Set each time CreateVerification is called; TryVerifyAge compares it with the clock to
        /// hold back repeat requests.
        /// </summary>
        private DateTime _ageCheckerRequestTime;
        private bool _isShowRestrictedAlowed = false;
        private string _phoneExpectingVerification;

        /// <summary>
        /// Public field that defaults to false. Until a caller sets it,
        /// IsAgeVerifiedOrNoVerification is true, so the restricted-offer checks pass and
        /// TryVerifyAge returns at once.
        /// </summary>
        public bool UseAgeVerification;

        public UserService(IKickbackApi kickbackApi, ISecureStorage secureStorage, IAgeVerificationApi ageVerificationApi,
            IPageDialogService pageDialogService, IAnalyticsService analyticsService, IPreferences preferences,
            INavigationService navigationService, IClubsService clubsService, IPromoService promoService,
            IProgramPropertiesService programPropertiesService, IGeofencingService geofencingService)
        {
            _kickbackApi = kickbackApi;
            _secureStorage = secureStorage;
            _ageVerificationApi = ageVerificationApi;
            _pageDialogService = pageDialogService;
            _analyticsService = analyticsService;
            _preferences = preferences;
            _navigationService = navigationService;
            _clubsService = clubsService;
            _promoService = promoService;
            _programPropertiesService = programPropertiesService;
            _geofencingService = geofencingService;
            // The card fields cache what their setters stored, so a restart signs in with them.
            _card = _secureStorage.GetAsync(nameof(CardNumber)).Result;
            // The registered card comes from preferences, not secure storage, matching where the
            // RegisteredCard setter writes it.
            _registeredCard = _preferences.Get(nameof(RegisteredCard), null);
            // Builds three options for enum values 0, 1 and 2, named by the enum's ToString, with
            // the first checked and Tag equal to the index. ValidateCurRestriction looks options
            // up by (int)AlcoholTobaccoOptIns, so list position must equal the enum value.
            // AlcoholAndTobacco has no entry here, and that method skips it.
            RestrictionOptions = Enumerable.Range(0, 3).Select(i => new CheckedData(((OffersFilterFlag)i).ToString(), i == 0, i)).ToList();
        }

        #region Properties

        private string _card;
        /// <summary>
        /// The secure-storage write happens only when the value changes, and the setter blocks
        /// until the write finishes.
        /// </summary>
        public string CardNumber
        {
            get { return _card; }
            set  {
                if (_card != value)
                {
                    _card = value;
                    this._secureStorage.SetAsync(nameof(CardNumber), value).Wait();
                }
            }
        }

        private string _registeredCard;

        /// <summary>
        /// Remembers the card that was last confirmed as registered. Login compares it with
        /// CardNumber to decide whether the card must be checked with CheckRegistered before and
        /// after signing in.
        /// </summary>
        public string RegisteredCard
        {
            get { return _registeredCard; }
            set
            {
                // A null value is compared as "". Assigning null over "" is therefore skipped,
                // while assigning null over null still stores null.
                if (_registeredCard != (value ?? ""))
                {
                    _registeredCard = value;
                    _preferences.Set(nameof(RegisteredCard),  _registeredCard  );
                }
            }
        }

        /// <summary>
        /// Stores the member's PIN: UpdatePropertiesFromParams maps the "PIN" entry here. Each read
        /// goes to secure storage and blocks, and a missing key reads as "". Null is saved as "".
        /// FirstName, LastName, ActivationCode, FirebaseToken and Mobile follow the same pattern
        /// under their own keys.
        /// </summary>
        public string Password
        {
            get { return this._secureStorage.GetAsync(nameof(Password)).Result ?? string.Empty; }
            set
            {
                this._secureStorage.SetAsync(nameof(Password), value ?? string.Empty).Wait();
            }
        }

        public string FirstName
        {
            get { return this._secureStorage.GetAsync(nameof(FirstName)).Result ?? string.Empty; }
            set
            {
                this._secureStorage.SetAsync(nameof(FirstName), value ?? string.Empty).Wait();
            }
        }

        public string LastName
        {
            get { return this._secureStorage.GetAsync(nameof(LastName)).Result ?? string.Empty; }
            set
            {
                this._secureStorage.SetAsync(nameof(LastName), value ?? string.Empty).Wait();
            }
        }

        private string _address;
        /// <summary>
        /// Loaded lazily from the "Address1" preference, the same key the form lists use. A null
        /// cache means "not loaded yet". The setter turns null into "", so after any assignment the
        /// preference is not read again.
        /// </summary>
        public string Address
        {
            get {
                if (_address == null)
                    _address = _preferences.Get("Address1", string.Empty);
                return _address; }
            set {
                // Compared against the raw value, so assigning null while the cache is "" still
                // writes "" to preferences.
                if (_address != value)
                {
                    _address = value ?? "";
                    _preferences.Set("Address1", _address);
                }
            }
        }

        private string _city;
        public string City
        {
            get {
                // Same lazy load as Address, under the "City" key.
                if (_city == null)
                    _city = _preferences.Get(nameof(City), string.Empty);
                return _city; }
            set
            {
                if (_city != value)
                {
                    _city =  value ?? "";
                    _preferences.Set(nameof(City), _city);
                }

            }
        }

        private string _state;
        public string State
        {
            get {
                // Same lazy load as Address, under the "State" key; GetUserAccountInfo stores the
                // full state or province name here, not the abbreviation.
                if (_state == null)
                    _state = _preferences.Get(nameof(State),  string.Empty);
                return _state;  }
            set
            {
                if (_state != value)
                {
                    _state = value ?? "";
                    _preferences.Set(nameof(State), _state);
                }

            }
        }

        /// <summary>
        /// ZipCode, Phone, BirthDate, AlcoholTobaccoOptIns and Email are kept only in memory. After
        /// a restart they stay empty until GetUserAccountInfo or a request fills them again.
        /// </summary>
        public string ZipCode { get; set; }

        public string ActivationCode
        {
            get { return this._secureStorage.GetAsync(nameof(ActivationCode)).Result ?? string.Empty; }
            set
            {
                this._secureStorage.SetAsync(nameof(ActivationCode), value ?? string.Empty).Wait();
            }
        }

        public string FirebaseToken
        {
            get { return this._secureStorage.GetAsync(nameof(FirebaseToken)).Result ?? string.Empty; }
            set
            {
                this._secureStorage.SetAsync(nameof(FirebaseToken), value ?? string.Empty).Wait();
            }
        }

        /// <summary>
        /// Stored as the text of a bool ("True"/"False"). A missing or unparsable value reads as
        /// false.
        /// </summary>
        public bool ShouldUpdateFirebaseToken
        {
            get
            {
                string value = this._secureStorage.GetAsync("ShouldUpdateFirebaseToken").Result;
                
                if (value != null && bool.TryParse(value, out bool res))
                    return res;
                return false;
            }
            set
            {
                this._secureStorage.SetAsync("ShouldUpdateFirebaseToken", value.ToString());
            }
        }

        public string Mobile
        {
            get { return this._secureStorage.GetAsync(nameof(Mobile)).Result ?? string.Empty; }
            set
            {
                this._secureStorage.SetAsync(nameof(Mobile), value ?? string.Empty).Wait();
            }
        }
        public string Phone { get; set; }

        public DateTime? BirthDate { get; set; }

        public OffersFilterFlag AlcoholTobaccoOptIns { get; set; }
        #endregion

        #region v2 Properties
        private CheckedData _curRestriction;
        /// <summary>
        /// Selected restricted-offers filter. The setter reads value.Tag, so it must not be given
        /// null. It persists the Tag under "RestrictedOffersFilter", which Logout removes.
        /// </summary>
        public CheckedData CurRestriction
        {
            get
            {
                return _curRestriction;
            }
            set
            {
                _curRestriction = value;
                Preferences.Set("RestrictedOffersFilter", _curRestriction.Tag);
            }
        }

        public List<CheckedData> RestrictionOptions { get; }

        public string Email { get; set; }

        /// <summary>
        /// True when age is verified or verification is not in use; both early exits for age checks
        /// go through this.
        /// </summary>
        public bool IsAgeVerifiedOrNoVerification => this.IsAgeVerified || !this.UseAgeVerification;

        // States
        public bool IsAgeVerified { get; set; }
        public bool IsPhoneVerified { get; set; }


        /// <summary>
        /// The UUID from AgeChecker.Net AgeVerification service
        /// </summary>
        public string AgeCheckerUuid { get; set; }

        /// <summary>
        /// Filled from the account info's "token" entry and cleared by ClearAllData.
        /// </summary>
        public string HashedUserToken { get; set; }

        /// <summary>
        /// Replaced as a whole by GetTransactions, and null until the first successful fetch.
        /// ClearAllData empties the existing list in place.
        /// </summary>
        public List<Issue> Issues { get; private set; }

        public List<Redemption> Redemptions { get; private set; }


        /// <summary>
        /// Balance is set by GetBalance and ExtrasCount by UpdateExtras, and ClearAllData resets
        /// both to 0.
        /// </summary>
        public int Balance { get; set;  }
        public int ExtrasCount { get; set; }
        public List<MemberGroup> MemberGroups { get; set; } 
        #endregion


#region Method and Api Interface

        #region Shared

        /// <summary>
        /// Determine if card (uid) is valid and if so if it has been registered (registered = pin, email, etc)
        /// </summary>
        /// <param name="cardNumber"></param>
        /// <returns></returns>
        public async Task<UserServiceResponse> CheckCardNumber(string cardNumber)
        {
            // First validates the card itself. On failure the stored CardNumber is cleared, and
            // the result is HttpException when the request failed, otherwise InvalidCard.
            var checkValidResponse = await _kickbackApi.ValidateCard(cardNumber);
            if (!checkValidResponse.Succeeded)
            {
                // Assigning "" goes through the setter, so the empty value is also written to
                // secure storage.
                CardNumber = "";
                if (checkValidResponse.HttpException != null)
                {
                    return new UserServiceResponse(UserServiceUIResponse.HttpException, Field: "cardnumber", ErrorMessage: checkValidResponse.HttpException.Message);

                }
                return new UserServiceResponse(UserServiceUIResponse.InvalidCard, Field: "cardnumber", ErrorMessage: checkValidResponse.Message ?? checkValidResponse.HttpException?.Message ?? "");
            }

            // Only a card that passed validation reaches the registration check.
            var checkRegisteredResponse = await this._kickbackApi.CheckRegistered(cardNumber);
            if (checkRegisteredResponse.HttpException != null)
                return new UserServiceResponse(UserServiceUIResponse.HttpException, Field: "cardnumber", ErrorMessage: checkRegisteredResponse.HttpException.Message);

            // Success means the card already has an enrollment and is reported with the
            // CardRegistered message. NotEnrolled keeps the card for sign-up. Any other status
            // clears it like an invalid card.
            switch (checkRegisteredResponse.StatusCode)
            {
                case KickbackStatusCode.Success:
                    return new UserServiceResponse(UserServiceUIResponse.CardRegistered, Field: "cardnumber", ErrorMessage: Resx.Strings.CardRegisteredErrorMessage);
                case KickbackStatusCode.NotEnrolled:
                    // The error text comes from the validation response, not from the registration
                    // response.
                    return new UserServiceResponse(UserServiceUIResponse.CardNotRegistered, Field: "cardnumber", ErrorMessage: checkValidResponse.Message ?? checkValidResponse.HttpException?.Message ?? "");
                default:
                    CardNumber = "";
                    return new UserServiceResponse(UserServiceUIResponse.InvalidCard, Field: "cardnumber", ErrorMessage: checkValidResponse.Message ?? checkValidResponse.HttpException?.Message ?? "");
            }
        }
        #endregion

#region ActivationCode
        /// <summary>
        /// Ask for the status of a given activation code on the server
        /// </summary>
        /// <param name="cardNumber"></param>
        /// <returns></returns>
        public async Task<UserServiceResponse> HasActivationCode(string cardNumber)
        {
            // IsValid means a code exists. Otherwise the response's ActivationCode text is put in
            // the ErrorMessage slot.
            var response = await _kickbackApi.HasActivationCode(cardNumber);
            return (response.IsValid) ?
                new UserServiceResponse(UserServiceUIResponse.ActivationCodeExists, Field: "ActivationCode", ErrorMessage: "OK") :
                new UserServiceResponse(UserServiceUIResponse.NoActivationCode, Field: "ActivationCode", ErrorMessage: response.ActivationCode);

        }

        public async Task<UserServiceResponse> CheckActivationCode(string cardNumber, string activationCode)
        {
            // Both the valid and the invalid outcome carry "OK" as ErrorMessage, so callers must
            // tell them apart by Response. A failed request reports the exception's type name
            // rather than its message.
            var response = await _kickbackApi.VerifyActivationCode(cardNumber, activationCode);
            if (response.IsValid)
                return new UserServiceResponse(UserServiceUIResponse.ActivationCodeValid, Field: "ActivationCode", ErrorMessage: "OK");
            if (response.HttpException != null)
                return new UserServiceResponse(UserServiceUIResponse.HttpException, Field: "ActivationCode", ErrorMessage: response.HttpException.GetType().Name);
            return new UserServiceResponse(UserServiceUIResponse.ActivationCodeInvalid, Field: "ActivationCode", ErrorMessage: "OK");
        }
#endregion

        #region Login & SignUp

        /// <summary>
        /// Perform a login using PIN from SecurityStore
        /// </summary>
        /// <param name="cardNumber"></param>
        /// <returns></returns>

        public async Task<UserServiceResponse> Login(List<NameValue> fields, IOffersService offersService, bool isCalledFromLightLogIn)
        {
            // The check before login runs only when a card is stored and it is not the card last
            // confirmed as registered.
            if((!string.IsNullOrEmpty(CardNumber))  &&  (RegisteredCard != CardNumber))
            {

                

                // Ends up true when any of mobile, LastName, FirstName or cardnumber is present in
                // fields and differs from the stored value. For example, the same mobile with a
                // new last name sets it. Absent fields never set it.
                bool needCheckIfCardNumbWithLastName = false;
                //our current implementation is too oversimpefied and it creates a lot of confusion
                //user starts typing phone - it automatically registeres card  for the user - this makes little sense given that the cards are not unique for user
                //i.e. in this method  ( if there is no uniqueness for logins) we should be doing much more checks

                var mobileFromFields = fields.FirstOrDefault((x) => x.Name == "mobile");

                if ((mobileFromFields != null)  &&  (mobileFromFields.Value != Mobile) )
                {
                    needCheckIfCardNumbWithLastName = true;
                }
                else
                {
                    var lastNameFromFields = fields.FirstOrDefault((x) => x.Name == "LastName");
                    if ((lastNameFromFields != null) && (lastNameFromFields.Value != LastName))
                        needCheckIfCardNumbWithLastName = true;
                    else {
                        var firstNameFromFields = fields.FirstOrDefault((x) => x.Name == "FirstName");
                        if ((firstNameFromFields != null) && (firstNameFromFields.Value != FirstName))
                            needCheckIfCardNumbWithLastName = true;
                        else {

                            var cardNumberFromFields = fields.FirstOrDefault((x) => x.Name == "cardnumber");
                            if ((cardNumberFromFields != null) && (cardNumberFromFields.Value != CardNumber))
                                needCheckIfCardNumbWithLastName = true;
                        }                           
                    }            
                }


                // When phones are not unique and nothing differs, the stored card must be
                // registered before login is tried. A failed check returns CardNotRegistered
                // without calling Login, and a passing check records the card as RegisteredCard.
                if (!_programPropertiesService.IsUniquePhone && !needCheckIfCardNumbWithLastName)
                { 
                    var checkcardResponse = await _kickbackApi.CheckRegistered(CardNumber);
                    if (!checkcardResponse.Succeeded)
                    {
                        return new UserServiceResponse(UserServiceUIResponse.CardNotRegistered, "", checkcardResponse.Message);
                    }
                    else
                    {
                        RegisteredCard = CardNumber;
                    }
                }
            }

            var loginResponse = await this._kickbackApi.Login(fields);
            // PhoneVerificationRequired is treated like success for local state, because the
            // member exists and only the phone still needs confirming.
            if (loginResponse.Succeeded || loginResponse.StatusCode == KickbackStatusCode.PhoneVerificationRequired)
            {
                // Clearing first means fields missing from this login list end up blank instead of
                // keeping the previous member's values; the order of these two calls matters.
                ClearAllData();
                // Stores the card number returned by the server, when there is one, plus the
                // submitted fields, including the PIN under Password.
                UpdatePropertiesFromParams(fields, loginResponse.CardNumber);

                if (loginResponse.StatusCode == KickbackStatusCode.PhoneVerificationRequired)
                {
                    // on login, only popup to verify phone. Don't handle the ui for this.
                    if (isCalledFromLightLogIn)
                    {
                        // The current page is popped first, so the code popup shows over the page
                        // underneath.
                        await this._navigationService.GoBackAsync();   
                    }

                    // Mobile and Password here are the values just stored. The PIN is handed to
                    // the popup so it can be restored once the code is confirmed, and it is
                    // cleared from storage meanwhile. When phones are not unique no popup appears,
                    // but the PIN is still cleared.
                    this.Popup_VerifyPhone(offersService, Mobile, Password);
                    this.Password = "";

                    return new UserServiceResponse(UserServiceUIResponse.PhoneVerificationRequired);
                }
                else
                {
                    // A second registration check for non-unique phones whose card is still not
                    // the registered one. CardNumber now holds the login response's card when that
                    // was not null.
                    if (!_programPropertiesService.IsUniquePhone && RegisteredCard != CardNumber)
                    { 
                        var checkcardResponse = await _kickbackApi.CheckRegistered(CardNumber);
                        if (!checkcardResponse.Succeeded)
                        {
                            return new UserServiceResponse(UserServiceUIResponse.CardNotRegistered, "", checkcardResponse.Message);
                        }
                    }

                    // After this, later logins with the same card skip both registration checks.
                    RegisteredCard = loginResponse.CardNumber;

                    return new UserServiceResponse(UserServiceUIResponse.LoginSucceeded);
                }
            }

            if (loginResponse.HttpException != null)
                return new UserServiceResponse(UserServiceUIResponse.HttpException, ErrorMessage: loginResponse.HttpException.Message);
            // Only a FatalError with exactly the text "Invalid Credentials." is reported as bad
            // credentials. Every other failure becomes LoginFailedServerError, whose message is
            // chosen from the server message, then the inner exception, then the exception.
            if (loginResponse.StatusCode == KickbackStatusCode.FatalError && loginResponse.Message == "Invalid Credentials.")
                return new UserServiceResponse(UserServiceUIResponse.ValidateCredentialsFailed, ErrorMessage: loginResponse?.Message ?? loginResponse?.HttpException?.Message ?? "");
            else
                return new UserServiceResponse(UserServiceUIResponse.LoginFailedServerError, ErrorMessage: loginResponse?.Message ?? loginResponse?.HttpException?.InnerException?.Message ?? loginResponse?.HttpException?.Message ?? "");
        }

        /// <summary>
        /// Verify the Password against the locally stored one.
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public Boolean CheckSecureStoragePassword(string password)
        {
            // Compares with the stored PIN by exact string equality. When no PIN is stored,
            // Password reads "", so an empty input matches.
            return this.Password == password;
        }

        /// <summary>
        /// For unique phones, enrollment succeeds by answering PhoneVerificationRequired. The
        /// profile is then stored and the code popup shown. DuplicatePhone shows an error popup,
        /// and a failed request is returned as HttpException.
        /// </summary>
        public async Task<UserServiceResponse> RegisterUniquePhone(List<NameValue> list, IOffersService offersService)
        {
            KickbackResponse<object> registerResponse = await this._kickbackApi.RegisterUniquePhone(list);
            if (registerResponse.StatusCode == KickbackStatusCode.PhoneVerificationRequired)
            {
                this.ClearAllData();
                this.UpdatePropertiesFromParams(list, registerResponse.CardNumber);

                // MinValue makes RemindToVerifyPhone's interval count as elapsed, so a reminder is
                // due straight away if this popup is dismissed without confirming.
                _preferences.Set("lastPhoneVerifyDismissedAt", DateTime.MinValue);
                this.Popup_VerifyPhone(offersService, Mobile, Password);
                this.Password = "";
                return new UserServiceResponse(UserServiceUIResponse.PhoneVerificationRequired, "", registerResponse.Message);
            }
            else if (registerResponse.StatusCode == KickbackStatusCode.DuplicatePhone)
            {
                // offer additional step to log in? to done "Dismiss" 
                this.Password = "";
                // The PIN is cleared before the popup, so a failed enrollment leaves no PIN
                // stored.
                _navigationService.ShowPopup(Resx.Strings.GlobalErrorTitle, Resx.Strings.DuplicatePhoneMessage, Resx.Strings.GlobalOkButton);
                return new UserServiceResponse(UserServiceUIResponse.DuplicatePhone, "", registerResponse.Message);
            }
            else if (registerResponse.HttpException != null)
            {
                return new UserServiceResponse(UserServiceUIResponse.HttpException, ErrorMessage: registerResponse.HttpException.Message);
            }
            // Any status not handled above ends here: the enroll event is logged with the server's
            // message, and the result is EnrollFailed.
            var errorMessage = registerResponse.Message ?? registerResponse.HttpException?.Message ?? "";
            this._analyticsService.LogEvent("enroll", new Dictionary<string, string>() { { "success", (registerResponse.Succeeded && !string.IsNullOrWhiteSpace(registerResponse.CardNumber)).ToString() }, { "error_message", errorMessage } });
            return new UserServiceResponse(UserServiceUIResponse.EnrollFailed, ErrorMessage: errorMessage);
        }

        /// <summary>
        /// For non-unique phones: without a card number in the list, the server creates and assigns
        /// one (RegisterAndDispense). Otherwise the given card is registered. After success, the
        /// profile is stored, the card's registration is confirmed and the member is signed in.
        /// </summary>
        public async Task<UserServiceResponse> RegisterNonUniquePhone(List<NameValue> list)
        {
            var cardNumber = list
                .FirstOrDefault((nv) => nv.Name == "cardnumber")
                ?.Value;

            KickbackResponse<object> registerResponse;

            if (string.IsNullOrWhiteSpace(cardNumber))
            {
                // Generate new card number and register
                registerResponse = await this._kickbackApi.RegisterAndDispense(list);
            }
            else
            {
                registerResponse = await this._kickbackApi.Register(list);
            }

            if (registerResponse.HttpException != null)
            {
                return new UserServiceResponse(UserServiceUIResponse.HttpException, ErrorMessage: registerResponse.HttpException.Message);
            }

            if (!registerResponse.Succeeded)
            {
                var errorMessage = registerResponse.Message ?? registerResponse.HttpException?.Message ?? "";
                // In this branch Succeeded is false, so the logged "success" value is always
                // "False".
                this._analyticsService.LogEvent("enroll", new Dictionary<string, string>() { { "success", (registerResponse.Succeeded && !string.IsNullOrWhiteSpace(registerResponse.CardNumber)).ToString() }, { "error_message", errorMessage } });

                return new UserServiceResponse(UserServiceUIResponse.EnrollFailed, ErrorMessage: errorMessage);
            }


            // Only a successful registration replaces the stored profile.
            this.ClearAllData();
            
            // With a dispensed card, the number comes from the response, so the stored card is the
            // one the server created.
            if (string.IsNullOrWhiteSpace(cardNumber))
                cardNumber = registerResponse.CardNumber;
            this.UpdatePropertiesFromParams(list, cardNumber);
            // A failed confirmation is shown to the user with the server's message, and the result
            // is CardNotRegistered.
            var checkcardResponse = await _kickbackApi.CheckRegistered(cardNumber);
            if (!checkcardResponse.Succeeded)
            {
                _navigationService.ShowPopup("Enrollment Status",checkcardResponse.Message, Resx.Strings.GlobalOkButton);

                return new UserServiceResponse(UserServiceUIResponse.CardNotRegistered, "", checkcardResponse.Message);

            }
            else
            {
                // Signs in through the API's saved-parameter login. A false result is reported as
                // EnrollFailed with a fixed message, even though registration itself went through.
                var loginResponse = await this._kickbackApi.LogInWithSavedParams(false);
                if (loginResponse)
                    return new UserServiceResponse(UserServiceUIResponse.EnrollSucceeded);
                else
                    return new UserServiceResponse(UserServiceUIResponse.EnrollFailed, ErrorMessage: "LogIn with new saved credential failed.");

            }
        }

        #endregion
        

        /// <summary>
        /// Requires that nobody is logged in and throws CodeFlowCrashException otherwise. It
        /// changes the caller's list in place: a gender entry is added, the two contact opt-ins are
        /// replaced by flag1, and the restricted opt-ins become "0"/"1". The list then goes to the
        /// unique- or non-unique-phone path according to program properties.
        /// </summary>
        public async Task<UserServiceResponse> Register(List<NameValue> list, IOffersService offersService)
        {
            if (this.IsLoggedIn)
                throw new CodeFlowCrashException("User is logged in, cannot register", ExceptionType.InvalidEventForState);

            // We need to calculate the gender
            var genderNameValue = CalculateGender(list);
            if (genderNameValue != null)
            {
                list.Add(genderNameValue);
            }

            Flag1FromOptIns(list);

            // We need to commit 0 or 1 for tabacco and alcohol, as Update does
            ConvertAgeRestrictedOptIns(list);

            if (this._programPropertiesService.IsUniquePhone)
            {
                return await this.RegisterUniquePhone(list, offersService);
            }
            else
            {
                return await this.RegisterNonUniquePhone(list);
            }
        }

        /// <summary>
        /// Reads mobile_opt_in and email_opt_in as bool text. bool.Parse throws FormatException for
        /// anything else, including blank. It encodes them into one flag1 value, replaces any
        /// existing flag1 and removes both opt-in entries. For example, mobile "True" with email
        /// "false" gives index 1, "text"; both absent gives "none".
        /// </summary>
        private void Flag1FromOptIns(List<NameValue> nameValues)
        {
            var mobileOptIn = nameValues.FromKey("mobile_opt_in");
            var emailOptIn = nameValues.FromKey("email_opt_in");

            bool textOptIn = mobileOptIn != null && bool.Parse(mobileOptIn.Value);
            bool emailCheckboxOptIn = emailOptIn != null && bool.Parse(emailOptIn.Value);

            // two bits: [11] emailOptin, textOptin
            int selectionIndex = (textOptIn ? 0b01 : 0) + (emailCheckboxOptIn ? 0b10 : 0);

            string emailTextOptIn = new string[] { "none", "text", "email", "both" }[selectionIndex];

            var flag1 = nameValues.FromKey("flag1");
            if (flag1 != null)
            {
                nameValues.Remove(flag1);
            }
            nameValues.Add(new NameValue("flag1", emailTextOptIn));
            // When an opt-in was absent, its variable is null, and List.Remove(null) just returns
            // false.
            nameValues.Remove(mobileOptIn);
            nameValues.Remove(emailOptIn);
        }

        /// <summary>
        /// The reverse of Flag1FromOptIns: adds mobile_opt_in and email_opt_in as "true"/"false"
        /// entries to the dictionary. Dictionary.Add throws ArgumentException if either key already
        /// exists. A flag1 value other than the four known ones adds nothing.
        /// </summary>
        private void OptInsFromFlag1(Dictionary<string, string> nameValues)
        {
            if (nameValues == null)
                return;
            if (!nameValues.TryGetValue("flag1", out string flag1)) { return; }

            if (flag1 == null || String.IsNullOrWhiteSpace(flag1)) { return; }

            switch (flag1)
            {
                case "text":
                    nameValues.Add("mobile_opt_in", "true");
                    nameValues.Add("email_opt_in", "false");
                    break;
                case "email":
                    nameValues.Add("email_opt_in", "true");
                    nameValues.Add("mobile_opt_in", "false");
                    break;
                case "both":
                    nameValues.Add("email_opt_in", "true");
                    nameValues.Add("mobile_opt_in", "true");
                    break;
                case "none":
                    nameValues.Add("email_opt_in", "false");
                    nameValues.Add("mobile_opt_in", "false");
                    break;
            }
        }

        /// <summary>
        /// Looks for "Prefix" first and falls back to "prefix" only when "Prefix" is absent. A
        /// present but blank "Prefix" still yields an unknown gender entry instead of null.
        /// Matching is exact and case-sensitive, so "Mr." or "Dr" also give unknown.
        /// </summary>
        private NameValue CalculateGender(List<NameValue> nameValues)
        {
            var prefix = nameValues.FromKey("Prefix");
            if (prefix == null)
            {
                prefix = nameValues.FromKey("prefix");
                if (prefix == null || String.IsNullOrWhiteSpace(prefix.Value))
                {
                    return null;
                }
            }

            int gender = GenderId.UNKNOWN; // 0 = neither, 1 = female 2 = male
            if (prefix.Value == "Mr")
            {
                gender = GenderId.MALE;
            }
            else if (prefix.Value == "Miss" || prefix.Value == "Mrs" || prefix.Value == "Ms")
            {
                gender = GenderId.FEMALE;
            }
            return new NameValue("gender", gender.ToString());
        }

        /// <summary>
        /// Clears the PIN, the login flag and the birth date, turns geofences off, logs the event
        /// and removes per-session preference keys. The card number, names and address are kept, so
        /// the next login still has the stored card to compare against RegisteredCard.
        /// </summary>
        public void Logout()
        {
            Password = string.Empty;
            _kickbackApi.IsLoggedIn = false;
            BirthDate = null;

            // Geofences are switched off with a null argument; they are not turned back on from
            // this class.
            _geofencingService.ToggleGeoFences(false, null);

            _analyticsService.LogEvent("logged_out");
            this._preferences.Remove("profileCompleted"); // wait for logout to tell the flag it needs to be updated again
            this._preferences.Remove("remindersStartDate");
            this._preferences.Remove("lastReminderIncrementIndex");
            this._preferences.Remove("");
            this._preferences.Remove("CardForNotifyNearbyOffers");
            this._preferences.Remove("LastMapRegion");
            this._preferences.Remove("lastPhoneVerifyDismissedAt");

            // Dropping this key forgets the restricted-offers filter that the CurRestriction
            // setter saved.
            this._preferences.Remove("RestrictedOffersFilter");
            // Remove selected map filter
            this._preferences.Remove("SelectedRadius");
        }

        /// <summary>
        /// Requires a logged-in member and throws CodeFlowCrashException otherwise. The caller's
        /// list is changed in place like in Register, then sent with the stored card and PIN. Each
        /// outcome except a failed request logs the try_update event. A failed request returns
        /// early without logging.
        /// </summary>
        public async Task<UserServiceResponse> Update(List<NameValue> values)
        {
            if (!this.IsLoggedIn)
                throw new CodeFlowCrashException("User is not logged in, cannot update values", ExceptionType.InvalidEventForState);
            
            // We need to convert the OptIns into flag1 (for text messages?). Values without the
            // opt-ins (age verification) send no flag1, so the member's opt-ins stay as they are.
            if (values.FromKey("mobile_opt_in") != null || values.FromKey("email_opt_in") != null)
                Flag1FromOptIns(values);

            // A gender entry is added only when the list carries a prefix.
            var gender = CalculateGender(values);
            if (gender != null)
                values.Add(gender);

            // We need to commit 0 or 1 for tabacco and alcohol
            ConvertAgeRestrictedOptIns(values);


            // Uses the stored card and PIN, so a PIN cleared by Logout or a phone-verification
            // path goes out as "".
            var updateResponse = await this._kickbackApi.Update(this.CardNumber, this.Password, values);
            // Update our local storage
            var response = new UserServiceResponse();
            // "success" is the server's Succeeded flag, so the PhoneVerificationRequired and
            // DuplicatePhone branches log whatever that flag says.
            var analyticsUpdate = new Dictionary<string, string>() { { "success", updateResponse.Succeeded.ToString() } };

            if (updateResponse.Succeeded)
            {
                response.Response = UserServiceUIResponse.UpdateSucceeded;
                UpdatePropertiesFromParams(values);
                // The member's info is read back as well, so the profile shows and sends what was saved.
                await GetUserAccountInfo();
            }
            else if (updateResponse.StatusCode == KickbackStatusCode.PhoneVerificationRequired)
            {
                // already updated, go to pin request
                response.Response = UserServiceUIResponse.PhoneVerificationRequired;
                // The server has applied the change, so the profile is fetched back, but the
                // submitted values are not copied locally.
                await GetUserAccountInfo();
            }
            else if (updateResponse.StatusCode == KickbackStatusCode.DuplicatePhone)
            {
                // offer additional step to log in? to done "Dismiss"
                response.Response = UserServiceUIResponse.DuplicatePhone;
            }
            else if (updateResponse.HttpException != null)
            {
                return new UserServiceResponse(UserServiceUIResponse.HttpException, ErrorMessage: updateResponse.HttpException.Message);
            }
            else
            {
                analyticsUpdate.Add("error_message", updateResponse.Message ?? updateResponse.HttpException?.Message ?? "");
                response.Response = UserServiceUIResponse.UpdateFailed;
                // The same message is logged and returned to the caller.
                response.ErrorMessage = updateResponse.Message ?? updateResponse.HttpException?.Message ?? "";
            }
            this._analyticsService.LogEvent("try_update", analyticsUpdate);
            return response;
        }

        /// <summary>
        /// Resets the member fields before new data is stored. CardNumber and Password are left as
        /// they are, and callers set them from the response or the submitted PIN. The lists and
        /// UserInfo are emptied in place, so references handed out earlier also become empty.
        /// </summary>
        private void ClearAllData()
        {
            FirstName = "";
            LastName = "";
            Address = "";
            City = "";
            ZipCode = "";
            ActivationCode = "";
            Mobile = "";
            Phone = "";
            BirthDate = null;
            // Restricted flags start from NotRestricted so that UpdatePropertiesFromParams can OR
            // the submitted opt-ins in.
            AlcoholTobaccoOptIns = OffersFilterFlag.NotRestricted; //Needs to be ready by Register
            Email = "";

            IsAgeVerified = false;
            AgeCheckerUuid = "";
            HashedUserToken = "";
            IsPhoneVerified = false;

            Balance = 0;
            ExtrasCount = 0;
            MemberGroups?.Clear();
            Issues?.Clear();
            Redemptions?.Clear();
            UserInfo?.Clear();
        }

        /// <summary>
        /// Copies known form keys into the properties. Unknown keys such as flag1, gender, Country
        /// or age_verified are ignored. "phone" and "mobile" both write Mobile, so the later entry
        /// wins. The restricted opt-ins set a flag only for the text "1", so lists must already
        /// hold the form ConvertAgeRestrictedOptIns produces; "true" sets nothing here.
        /// </summary>
        private void UpdatePropertiesFromParams(List<NameValue> values, string cardNumber = null)
        {

            // A null card number keeps the stored card, which is how Update stores values without
            // touching it.
            if (cardNumber != null)
            {
                CardNumber = cardNumber;
            }

            // The flags are reset so that the opt-ins in the values are ORed in from scratch;
            // values without either opt-in keep the stored flags.
            if (values.FromKey("alcohol_offers") != null || values.FromKey("tobacco_offers") != null)
                AlcoholTobaccoOptIns = OffersFilterFlag.NotRestricted;

            foreach (var p in values)
            {
                switch (p.Name) {
                    case "PIN":
                        Password = p.Value;
                        break;
                    case "phone":
                    case "mobile":
                        Mobile = p.Value;
                        break;
                    case "FirstName":
                        FirstName = p.Value;
                        break;
                    case "LastName":
                        LastName = p.Value;
                        break;
                    case "Address1":
                        Address = p.Value;
                        break;
                    case "City":
                        City = p.Value;
                        break;
                    case "State":
                        State = p.Value;
                        break;
                    case "Email":
                        Email = p.Value;
                        break;
                    case "Zip":
                        ZipCode = p.Value;
                        break;
                    case "alcohol_offers":
                        if (p.Value == "1")
                                AlcoholTobaccoOptIns |= OffersFilterFlag.Alcohol;
                        break;
                    case "tobacco_offers":
                        if (p.Value == "1")
                            AlcoholTobaccoOptIns |= OffersFilterFlag.Tobacco;
                        break;
                    case "BirthDate":
                        DateTime birthDate;
                        // A blank or unparsable birth date leaves BirthDate as it was (unset after
                        // ClearAllData).
                        if (DateTime.TryParse(p.Value, out birthDate))
                            BirthDate = birthDate;
                        break;



                }
            }
        }

        public Dictionary<string, string> UserInfo { get; set; }
        /// <summary>
        /// Fetches the account with the stored card, PIN and names. A failed request returns null
        /// with no alert, and a server failure shows an alert and returns null. On success the
        /// returned dictionary becomes UserInfo and is parsed into the properties.
        /// </summary>
        public async Task<Dictionary<string, string>> GetUserAccountInfo()
        {
            var response = await this._kickbackApi.GetInfo(this.CardNumber, this.Password, LastName, FirstName);
            if (response.HttpException != null)
            {
                return null;
            }

            if (!response.Succeeded)
            {
                await this._pageDialogService.DisplayAlertAsync(Resx.Strings.GlobalErrorTitle, response.Message ?? response.HttpException?.Message ?? "", Resx.Strings.GlobalOkButton);
                return null;
            }

            var userData = response.Data;
            if (userData == null)
            {
                // With no data, the existing UserInfo dictionary is emptied and returned, so
                // callers get an empty result instead of null.
                this.UserInfo.Clear();
                return this.UserInfo;
            }
            else
            {
                this.UserInfo = userData;
                // Adds the opt-in keys to the same dictionary that UserInfo now refers to, so
                // UserInfo also gains mobile_opt_in and email_opt_in.
                this.OptInsFromFlag1(userData);

                LastName = userData.GetString("LastName");
                FirstName = userData.GetString("FirstName");
                Address = userData.GetString("Address1");

                City = userData.GetString("City");
                var stateAbbreviation = userData.GetString("State");

                // The server gives an abbreviation, which is turned into a full name from the
                // province list for "Canada" and from the state list otherwise. An unknown
                // abbreviation gives null, which the State setter stores as "".
                if (userData.GetString("Country") == "Canada")
                {
                    State = StateList.Provinces.FirstOrDefault((s) => s.Abbreviation == stateAbbreviation)?.State;
                }
                else
                {
                    State = StateList.States.FirstOrDefault((s) => s.Abbreviation == stateAbbreviation)?.State;
                }
                ZipCode = userData.GetString("Zip");
                Mobile = userData.GetString("mobile");
                Phone = userData.GetString("phone");

                // A birth date that cannot be parsed leaves the previous BirthDate in place.
                if (DateTime.TryParse(userData.GetString("BirthDate"), out DateTime bd))
                {
                    BirthDate = bd;
                }

                // Only the exact text "1" counts as age-verified, and any non-empty confirmation
                // time counts as a verified phone.
                IsAgeVerified = userData.GetString("age_verified") == "1";
                IsPhoneVerified = !string.IsNullOrEmpty(userData.GetString("phone_confirmed_at"));
                AgeCheckerUuid = userData.GetString("age_checker_uid");

                // Rebuilt from scratch. Each flag is set only when its opt-in is enabled in
                // settings, so a server "1" is ignored while the setting is off.
                AlcoholTobaccoOptIns = OffersFilterFlag.NotRestricted;
                if (Resx.Settings.EnableAlcoholOptIn.ToBoolean() && userData.GetString("alcohol_offers") == "1")
                {
                    AlcoholTobaccoOptIns |= OffersFilterFlag.Alcohol;
                }

                if (Resx.Settings.EnableTobaccoOptIn.ToBoolean() && userData.GetString("tobacco_offers") == "1")
                {
                    AlcoholTobaccoOptIns |= OffersFilterFlag.Tobacco;
                }

                // Run after the flags are rebuilt, so the saved filter follows the new opt-ins.
                this.ValidateCurRestriction();

                Email =  userData.GetString("Email") ;
                HashedUserToken = userData.GetString("token");
            }

            return userData;
        }

        /// <summary>
        /// Picks the option whose index equals the flag value, and the CurRestriction setter saves
        /// its Tag. For AlcoholAndTobacco there is no option, so CurRestriction keeps its previous
        /// value, which may still be null.
        /// </summary>
        public void ValidateCurRestriction()
        {
            if (this.AlcoholTobaccoOptIns != OffersFilterFlag.AlcoholAndTobacco)
            {
                this.CurRestriction = this.RestrictionOptions[(int)this.AlcoholTobaccoOptIns];
            }
        }

        /// <summary>
        /// No login is needed, only a card, and a blank card throws ArgumentException. A failed
        /// response returns false and leaves Balance as it was. On success Balance is reset to 0
        /// and then parsed as an integer: "12" gives 12, while "12.5" or an empty value gives 0,
        /// and the method still returns true.
        /// </summary>
        public async Task<bool> GetBalance()
        {
            // No Auth required
            if (string.IsNullOrWhiteSpace(this.CardNumber))
                throw new ArgumentException("Invalid cardnumber");
            var response = await this._kickbackApi.GetBalance(this.CardNumber);

            if (!response.Succeeded)
                return false;
            this.Balance = 0;
            if (response.Data != null && int.TryParse(response.Data.Balance, out int balance))
            {
                this.Balance = balance;
            }
            return true;
        }

        /// <summary>
        /// Returns false only when the call yields no list. ExtrasCount takes the Times of the
        /// group numbered "1", or 0 when there is no such group.
        /// </summary>
        public async Task<bool> UpdateExtras()
        {
            var groups = await this._kickbackApi.GetMemberGroups(this.CardNumber);

            if (groups == null)
                return false;
            this.ExtrasCount = groups?.FirstOrDefault((mg) => mg.GroupNumber == "1")?.Times ?? 0;
            return true;
        }

        /// <summary>
        /// Issues and redemptions are fetched one after the other. If the redemptions call fails,
        /// Issues has already been replaced and the method returns false.
        /// </summary>
        public async Task<bool> GetTransactions()
        {

            var issuesResponse = await this._kickbackApi.GetIssues(this.CardNumber, this.Password, LastName, FirstName);
            if (!issuesResponse.Succeeded)
                return false;
            this.Issues = issuesResponse.Data;

            var redeemsResponse = await this._kickbackApi.GetRedeem(this.CardNumber, this.Password, LastName, FirstName);
            if (!redeemsResponse.Succeeded)
                return false;

            this.Redemptions = redeemsResponse.Data;
            return true;
        }

        // This overload tries to use current user data to do age verification automatically
        // old overload uses the data from server to verify age
        // there can be slight mismatch, for instance last name here is the one typed by user, while the last name from server may have been updated
        // the age verification then checks that last name from here matches one from offlinetool(from the server)
        // so should be using just the new approach
        public async Task<string> TryVerifyAge(List<NameValue> list, bool updateRewardsButler = true)
        {
            // Missing form entries go in as null values. The address key is matched ignoring case,
            // and the other keys exactly.
            Dictionary<string, string> verificationData = new Dictionary<string, string>();
            verificationData.Add("address", list.FirstOrDefault((nv) => nv.Name.Equals("Address1", StringComparison.InvariantCultureIgnoreCase))?.Value);
            verificationData.Add("city", list.FirstOrDefault((nv) => nv.Name == "City")?.Value);
            // Country is always sent: "CA" only for exactly "Canada", and "US" for any other value
            // or when the entry is missing.
            verificationData.Add("country", list.FirstOrDefault((nv) => nv.Name == "Country")?.Value == "Canada" ? "CA" : "US");
            //for the case of restricted offers registration - we don;t have firstname and  lastname on the screen so we are pulling it from previously available data (provided some time ago)
            verificationData.Add("first_name", list.FirstOrDefault((nv) => nv.Name == "FirstName")?.Value ?? this.FirstName);
            verificationData.Add("last_name", list.FirstOrDefault((nv) => nv.Name == "LastName")?.Value ?? this.LastName);
            verificationData.Add("state", list.FirstOrDefault((nv) => nv.Name == "State")?.Value);
            verificationData.Add("zip", list.FirstOrDefault((nv) => nv.Name == "Zip")?.Value);
            verificationData.Add("email", list.FirstOrDefault((nv) => nv.Name == "Email")?.Value);
            // Only the "mobile" entry is sent as phone; a "phone" entry in the list is not read.
            verificationData.Add("phone", list.FirstOrDefault((nv) => nv.Name == "mobile")?.Value);

            // When the list has no parsable birth date, the stored BirthDate is used, if any.
            if (DateTime.TryParse(list.FirstOrDefault((nv) => nv.Name == "BirthDate")?.Value, out DateTime dob))
            {
                // Day, month and year are sent as separate unpadded numbers, such as "7" and "3"
                // for 7 March.
                verificationData.Add("dob_day", dob.Day.ToString());
                verificationData.Add("dob_month", dob.Month.ToString());
                verificationData.Add("dob_year", dob.Year.ToString());
            }
            else if (BirthDate.HasValue)
            {
                verificationData.Add("dob_day", BirthDate.Value.Day.ToString());
                verificationData.Add("dob_month", BirthDate.Value.Month.ToString());
                verificationData.Add("dob_year", BirthDate.Value.Year.ToString());
            }



           // Hands the map to the private overload, which decides whether a new request is needed.
           return await TryVerifyAge(verificationData, updateRewardsButler);  
        }

        /// <summary>
        /// Builds the request from freshly fetched account data instead of a form. Each key is
        /// added only when the server returned it, so a missing country sends no country entry,
        /// unlike the list overload. The state sent is the server's raw value, not the full name
        /// stored in State.
        /// </summary>
        public async Task<string> VerifyAge(bool updateRewardsButler = true)
        {
        var user = await GetUserAccountInfo();
        // A failed fetch was already reported (the request's warning or the server's alert), so
        // there is nothing to verify with.
        if (user == null)
            return null;

        Dictionary<string, string> verificationData = new Dictionary<string, string>();
        if (user.TryGetValue("FirstName", out string firstName)) { 
            verificationData.Add("first_name", firstName); }
        if (user.TryGetValue("LastName", out string lastName)) { 
            verificationData.Add("last_name", lastName); }
        if (user.TryGetValue("Address1", out string address)) { 
            verificationData.Add("address", address); }
        if (user.TryGetValue("City", out string city)) { 
            verificationData.Add("city", city); }
        if (user.TryGetValue("State", out string state)) { 
            verificationData.Add("state", state); }
        if (user.TryGetValue("Country", out string country))
        { 
           verificationData.Add("country", country == "Canada" ? "CA" : "US"); 
        }
        if (user.TryGetValue("Zip", out string zip)) {
            verificationData.Add("zip", zip); }
        if (user.TryGetValue("Email", out string email)) {
            verificationData.Add("email", email); }
        if (user.TryGetValue("mobile", out string phone)) {
            verificationData.Add("phone", phone); }
        if (user.TryGetValue("BirthDate", out string bdstr) && DateTime.TryParse(bdstr, out DateTime bd))
        {
            verificationData.Add("dob_day", bd.Day.ToString());
            verificationData.Add("dob_month", bd.Month.ToString());
            verificationData.Add("dob_year", bd.Year.ToString());
        }

            return await TryVerifyAge(verificationData, updateRewardsButler);
        }

        /// <summary>
        /// Returns null when nothing has to be shown, including after a completed request, and
        /// returns a message for the caller to display otherwise. With a stored uuid, the current
        /// status is read first. Only photo_id, denied and phone_validation can lead to a new
        /// request. Any other status, such as accepted, is used as it stands.
        /// </summary>
        private async Task<string> TryVerifyAge(Dictionary<string, string> verificationData, bool updateRewardsButler = true)
        {
            try
            {
        if (IsAgeVerifiedOrNoVerification)
        {
            return null;
        }


        string verificationStatus = "";
                // Stays null when the status was only read; it is passed to AddIfNotNull below
                // along with the age_verified value.
                string uuid = null;

         if (!(string.IsNullOrWhiteSpace(this.AgeCheckerUuid)))
            { 
                verificationStatus = (await _ageVerificationApi.GetStatus(this.AgeCheckerUuid)).Status;
                if (verificationStatus == "photo_id" || verificationStatus == "denied" || verificationStatus == "phone_validation")
                {
                    // A status check within five minutes of the last request returns the
                    // processing message and sends nothing new. For example, a request at 10:00
                    // and a check at 10:03 show the message, while a check at 10:06 creates a
                    // fresh verification. _ageCheckerRequestTime is only held in memory, so a new
                    // instance starts from DateTime.MinValue and re-requests at once.
                    if(DateTime.Now < _ageCheckerRequestTime.AddMinutes(5))
                    {
                        return Resx.Strings.AgeVerificationProcessingMessage;
                    }
                    else
                    {
                        var createVerifyResult = await _ageVerificationApi.CreateVerification(verificationData);
                        verificationStatus = createVerifyResult.Status;
                        uuid = createVerifyResult.Uuid;
                        AgeCheckerUuid = uuid;
                        _ageCheckerRequestTime = DateTime.Now;
                    }
                }
        } 
            else 
        {
            var createVerifyResult = await _ageVerificationApi.CreateVerification(verificationData);
                    verificationStatus = createVerifyResult.Status;
                    uuid = createVerifyResult.Uuid;
                    AgeCheckerUuid = uuid;
                    _ageCheckerRequestTime = DateTime.Now;
                }

                // Any letter case of "accepted" counts; every other status records the member as
                // not verified.
                bool accepted = verificationStatus.ToLowerInvariant() == "accepted";
        IsAgeVerified = accepted;

        // The photo ID alert is awaited, while the phone validation popup is only queued.
        if (verificationStatus == "photo_id")
        {
            await _pageDialogService.DisplayAlertAsync(Resx.Strings.AgeVerificationPhotoIdRequiredTitle, Resx.Strings.AgeVerificationPhotoIdRequiredMessage, Resx.Strings.GlobalOkButton);
        }
        if (verificationStatus == "phone_validation")
        {
                    _navigationService.ShowPopup(Resx.Strings.AgeVerificationPhoneValidationTitle, Resx.Strings.AgeVerificationPhoneValidationMessage, Resx.Strings.GlobalOkButton);
        }
        
                // Saves the result to the account through Update. That requires a logged-in
                // member: without one, Update's exception is caught below and its message
                // returned. On success Update also fetches the account info again.
                if (updateRewardsButler)
                {
                    List<NameValue> parameters = new List<NameValue>();
                    parameters.AddIfNotNull("age_verified", accepted ? "1" : "0");
                    parameters.AddIfNotNull("age_checker_uid", uuid);

                    await this.Update(parameters);
                }

        return null;
            }
            catch(Exception e )
            {
                // Logs the message and stack trace, plus any "code" entry in the exception's Data,
                // then turns two known codes into resource messages. Any other error returns the
                // raw message to the caller.
                Dictionary<string, string> analyticsUpdate = new Dictionary<string, string>() { { "error_message", e.Message }, { "stack_trace", e.StackTrace } };

                var code = "";
                if(e.Data?.Contains("code") ?? false)
                {
                    code = e.Data["code"].ToString();
                    analyticsUpdate.Add("code", code);
                }

                this._analyticsService.LogEvent("verification_exception", analyticsUpdate);

                if (code == "contact_missing")
                {
                    return Resx.Strings.AgeVerificationContactMissingError;
                }
                if (code == "invalid_state")
                {
                    return Resx.Strings.AgeVerificationInvalidStateError;
                }
                return e.Message;
            }

        }

        #region v2

        private List<EnrollmentField<string>> _enrollmentFields;
        /// <summary>
        /// Fetched once per service instance. A null response caches an empty list, so the server
        /// is not asked again.
        /// </summary>
        public async Task<List<EnrollmentField<string>>> GetCustomEnrollmentFields()
        {
            if (_enrollmentFields == null)
            {
                var response = await _kickbackApi.GetEnrollmentConfig();

                _enrollmentFields = response?.Fields ?? new List<EnrollmentField<string>>();
            }

            return _enrollmentFields;
        }

        /// <summary>
        /// Turns each restricted opt-in into "1" when its text parses as true, such as "true" or
        /// "True". Everything else becomes "0", including "1" itself, because bool.TryParse rejects
        /// "1". Running it twice on the same list therefore turns "1" into "0", so each list must
        /// go through it once.
        /// </summary>
        private void ConvertAgeRestrictedOptIns(List<NameValue> nameValues)
        {
            var tobaccoOffers = nameValues.FromKey("tobacco_offers");
            if (tobaccoOffers != null)
            {
                //Parse and change to a 0 or 1
                bool.TryParse(tobaccoOffers.Value, out bool result);
                tobaccoOffers.Value = result ? "1" : "0";
            }

            var alcoholOffers = nameValues.FromKey("alcohol_offers");
            if (alcoholOffers != null)
            {
                //Parse and change to a 0 or 1
                bool.TryParse(alcoholOffers.Value, out bool result);
                alcoholOffers.Value = result ? "1" : "0";
            }
        }

        /// <summary>
        /// Any exception, including a null result that makes ToList throw, returns false and leaves
        /// MemberGroups as it was.
        /// </summary>
        public async Task<bool> GetMemberGroups()
        {
            try
            {
                this.MemberGroups = (await this._kickbackApi.GetMemberGroups(this.CardNumber)).ToList();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Starts the requests together and waits for all of them. The member-group and extras
        /// fetches run only when their settings ask for them. An exception from any task, such as
        /// GetBalance's ArgumentException when no card is stored, comes out of the WhenAll await.
        /// </summary>
        public async Task GetAllOtherInfoForLoggedInUser()
        {
            List<Task> tasks = new List<Task>()
            {
                this.GetBalance(),
                _clubsService.UpdateClubs(CardNumber),
            };
            if (Resx.Settings.UseEmployeeBarcodeBackground.ToBoolean())
            {
                tasks.Add(this.GetMemberGroups());
            }
            if (Resx.Settings.HomePointsLayout == "ShieldsAndExtras")
            {
                tasks.Add(this.UpdateExtras());
            }
            await Task.WhenAll(tasks);

        }
  



      
        #region UpdateMobilePhone-related  functions

      

        /// <summary>
        /// Shows the code popup only for unique-phone programs and returns false otherwise.
        /// newPhone is used only in the message text; the confirmation request sends the stored
        /// Mobile. When pinToSetOnConfirmPhoneOk is given, it becomes the stored PIN once the code
        /// is confirmed.
        /// </summary>
        public bool Popup_VerifyPhone(IOffersService offersService, string newPhone, string pinToSetOnConfirmPhoneOk = null)
        {

            if (!this._programPropertiesService.IsUniquePhone)
            {
                return false;
            }


            Action<EnrollmentField<string>> onTextChanged = (field) =>
            {
                // Each edit reformats the value through ConverterUtils.DigitsOnly and clears the
                // previous error, so the error text disappears as soon as the user types.
                field.Value = ConverterUtils.DigitsOnly(field.Value, 6);
                field.ErrorText = "";
            };



            var codeField = new EnrollmentField<string>("phone_confirmation_token", "Verification Code", action: onTextChanged);

            _navigationService.ShowPopup(Resx.Strings.VerifyPhoneTitle, PopupViewModel.ReplaceTags(Resx.Strings.VerifyPhoneOnUpdateMessage, newPhone), "Submit",
                 async (_) => {
                     // submit button
                     if (codeField.Value?.Length != 6)
                     {
                         codeField.ErrorText = "Code must be a 6 digit number.";                         
                     }
                     else
                     {
                         var response = await _kickbackApi.ConfirmPhone(CardNumber, Mobile, codeField.Value);
                         // A FatalError keeps the popup open and shows the server's message on the
                         // field. Any other non-success answer closes the popup silently.
                         if (response.StatusCode == KickbackStatusCode.FatalError)
                         {
                             codeField.ErrorText = response.Message;
                         }
                         else
                         {
                             if (response.Succeeded)
                             {
                                 this.IsPhoneVerified = true;

                                 // Not being logged in means this comes from login or enrollment,
                                 // which cleared the PIN. The PIN is restored, and the member is
                                 // signed in with saved parameters. The rest of the home data is
                                 // then loaded without being awaited.
                                 if (!this.IsLoggedIn) // register sets password after registration
                                 {
                                     if (pinToSetOnConfirmPhoneOk != null)
                                     {
                                         Password = pinToSetOnConfirmPhoneOk;
                                     }

                                     if (await _kickbackApi.LogInWithSavedParams(false))
                                     {
                                         await _promoService.GetFeaturedPromo();
                                         var ignore = this.GetAllOtherInfoForLoggedInUser();
                                     }

                                 }
                                 // Navigates home first; the GoBackAsync below then closes the
                                 // popup.
                                 _navigationService.GoHome();
                             }
                             _ = _navigationService.GoBackAsync(); // last line close no matter the server response
                         }
                     }
                 },
                 "Dismiss",
                 (_) =>
                 {
                     // Saves the dismissal time, so RemindToVerifyPhone waits the reminder
                     // interval before asking again.
                     _preferences.Set("lastPhoneVerifyDismissedAt", DateTime.Now);
                     _navigationService.GoBackAsync();
                 },
                 inputFields: new ObservableCollection<EnrollmentField>() { codeField }
             );

            return true;
        }

        /// <summary>
        /// Applies only to unique-phone programs with a logged-in, unverified member. The reminder
        /// shows when the whole days since the last dismissal reach the VerifyPhoneReminderDays
        /// setting, which is read with ToInt64(1). For example, a dismissal 36 hours ago with a
        /// setting of 1 gives 1.5 days, so the reminder shows.
        /// </summary>
        public void RemindToVerifyPhone(IOffersService offersService)
        {
            if (_programPropertiesService.IsUniquePhone && IsLoggedIn)
            {
                if (!IsPhoneVerified)
                {
                    var lastPhoneVerifyDismissedAt = _preferences.Get("lastPhoneVerifyDismissedAt", DateTime.MinValue);
                    if ((DateTime.Now - lastPhoneVerifyDismissedAt).TotalDays >= Resx.Settings.VerifyPhoneReminderDays.ToInt64(1))
                    {
                        // The time is saved before the popup, so repeated calls do not stack
                        // reminders even if the user never answers.
                        _preferences.Set("lastPhoneVerifyDismissedAt", DateTime.Now);
                        _navigationService.ShowPopup(Resx.Strings.VerifyPhoneTitle, Resx.Strings.VerifyPhoneSmsCofirmation, "Send SMS",
                            submitAction: async (_) =>
                            {
                                await _navigationService.GoBackAsync();
                                // The request for a verification SMS goes out only after the
                                // reminder closes. On success the code popup follows, a server
                                // error is shown with its message, and a failed request shows
                                // nothing here.
                                var response = await _kickbackApi.SendPhoneVerification(CardNumber, Mobile);
                                if (response.Succeeded)
                                {
                                    Popup_VerifyPhone(offersService, Mobile);
                                }
                                else if (response.HttpException == null)
                                {
                                    _navigationService.ShowPopup(Resx.Strings.VerifyPhoneTitle, "Error on server : " + response.Message, "Dismiss");
                                }
                            },
                            cancelText: Resx.Strings.GlobalCancelButton
                        );

                    }
                }
            }
        }

        #endregion

     

     

        #endregion
    }
}
#endregion
