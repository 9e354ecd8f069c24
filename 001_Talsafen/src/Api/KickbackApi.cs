/*
 * Builds and sends the loyalty server's remote calls and turns their outcomes into typed replies.
 * Each public call starts from NewCall, which puts the call name, the configured user, password
 * and program, and an optional card number first. The call's own fields follow, and Call hands the
 * list to IRestRpc; any exception lands in the reply's HttpException and starts a warning. The
 * bearer token lives both in the rpc and in secure storage. Login sets both plus IsLoggedIn,
 * clearing IsLoggedIn drops both, and a 401 inside RestRpc runs LogInWithSavedParams(true) through
 * ReLogIn, which can sign the member out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using Prism.Navigation;
using Prism.Services;
using Talsafen.Api.Responses;
using Talsafen.Configuration;
using Talsafen.Exceptions;
using Talsafen.Extensions;
using Talsafen.Helpers;
using Talsafen.Models;
using Talsafen.Services;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace Talsafen.Api {

  /// <summary>
  /// The loyalty server's client. Every call posts call, user, pass and program plus its own
  /// fields through IRestRpc; transport failures come back in HttpException, never as a throw.
  /// </summary>
  public class KickbackApi : ApiBase, IKickbackApi, INotifyPropertyChanged {

    const string IS_LOGGED_IN = "IsLoggedIn";
    const string PROGRAM = "program";
    /// <summary>
    /// Call name and field used only by DeleteAccount; DELETE_DATA carries 1 or 0.
    /// </summary>
    const string DELETE_ACCOUNT = "DeleteAccount";
    const string DELETE_DATA = "delete_data";

    /// <summary>
    /// _rpc holds the bearer token that every call sends. _networkManager is asked for its
    /// configuration on each NewCall, so a change of the selected configuration applies from the
    /// next call on.
    /// </summary>
    readonly IRestRpc _rpc;
    readonly INetworkManager _networkManager;
    readonly ISecureStorage _secureStorage;

    public event PropertyChangedEventHandler PropertyChanged;

    public KickbackApi(IUserDialogs userDialogs, INavigationService navigationService, ICrashLog crashLog,
      IPageDialogService pageDialogService, IAnalyticsService analyticsService,
      IRestRpc rpc, INetworkManager networkManager, ISecureStorage secureStorage)
      : base(userDialogs, navigationService, crashLog, pageDialogService, analyticsService) {
      _rpc = rpc;
      _networkManager = networkManager;
      _secureStorage = secureStorage;
      // Only a RestRpc whose ReLogIn is still unset gets the saved-parameters login, so a handler
      // set beforehand is kept. Passing true makes a refused saved login there clear IsLoggedIn.
      if (rpc is RestRpc restRpc && restRpc.ReLogIn == null) {
        restRpc.ReLogIn = () => LogInWithSavedParams(true);
      }
      // A token saved by an earlier run; if the server no longer knows it, the first call gets
      // 401 and the saved parameters log in again.
      if (string.IsNullOrEmpty(_rpc.Token) && IsLoggedIn) {
        // Read synchronously because a constructor cannot await. An empty stored token leaves the
        // rpc with an empty Token, and Send then adds no Authorization header.
        _rpc.Token = _secureStorage.GetAsync(StorageId.Token).Result;
      }
    }

    /// <summary>
    /// Kept in Preferences so it outlives the process. The setter returns early on an unchanged
    /// value, so PropertyChanged fires only on a real change. Setting false also forgets the token
    /// in memory and writes it as empty to secure storage.
    /// </summary>
    public bool IsLoggedIn {
      get => Preferences.Get(IS_LOGGED_IN, false);
      set {
        if (IsLoggedIn == value) return;
        Preferences.Set(IS_LOGGED_IN, value);
        if (!value) {
          _rpc.Token = null;
          _secureStorage.SetAsync(StorageId.Token, string.Empty);
        }
        OnPropertyChanged();
      }
    }

    void OnPropertyChanged([CallerMemberName] string name = null) =>
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

    #region plumbing

    /// <summary>
    /// Field order is fixed: call, user, password, then program and card number through
    /// AddIfNotNull. Example: NewCall(GET_BALANCE, "123") with a program configured yields call,
    /// user, pass, program, cardnumber. The configuration is read afresh on every call.
    /// </summary>
    List<NameValue> NewCall(string call, string cardNumber = null) {
      var configuration = _networkManager.ApiConfiguration;
      var fields = new List<NameValue> {
        new NameValue(ApiCall.CALL, call),
        new NameValue(ApiField.USER, configuration.Username),
        new NameValue(ApiField.PASSWORD, configuration.Password)
      };
      fields.AddIfNotNull(PROGRAM, configuration.Program);
      fields.AddIfNotNull(ApiField.CARDNUMBER, cardNumber);
      return fields;
    }

    /// <summary>
    /// Round-trip format with the invariant culture, so a coordinate keeps all its digits and a dot
    /// separator on any device locale: 52.5 goes as "52.5", never "52,5".
    /// </summary>
    static string Number(double value) => value.ToString("R", CultureInfo.InvariantCulture);

    static void AddBox(List<NameValue> fields, double northernlat, double southernlat, double westernlong, double easternlong) {
      fields.Add(new NameValue(ApiField.NORTHERN_LATITUDE, Number(northernlat)));
      fields.Add(new NameValue(ApiField.SOUTHERN_LATITUDE, Number(southernlat)));
      fields.Add(new NameValue(ApiField.WESTERN_LONGITUDE, Number(westernlong)));
      fields.Add(new NameValue(ApiField.EASTERN_LONGITUDE, Number(easternlong)));
    }

    /// <summary>
    /// Appends caller-given fields after NewCall's and drops nulls and any user, password or call
    /// entry, so form values cannot replace or repeat those three. A null values leaves the list
    /// unchanged. The same list is returned so calls can nest.
    /// </summary>
    static List<NameValue> AddAll(List<NameValue> fields, IEnumerable<NameValue> values) {
      if (values != null) {
        fields.AddRange(values.Where(v => v != null && v.Name != ApiField.USER && v.Name != ApiField.PASSWORD && v.Name != ApiCall.CALL));
      }
      return fields;
    }

    /// <summary>
    /// Reports a failed call without its password and pin fields and passes the call name on its
    /// own; a list with no call entry reports an empty name.
    /// </summary>
    void Warn(Exception e, List<NameValue> fields) {
      var call = fields.ValueFromKey(ApiCall.CALL, "");
      // Not awaited: an alert must not hold the call until someone answers it.
      _ = WarnNoInternetThenOtherExeption(e, fields.Where(f => f.Name != ApiField.PASSWORD && f.Name != ApiField.PIN).ToList().ToPost(), call, false);
    }

    /// <summary>
    /// Shared send path. It returns the rpc's reply, or a new R with Message "Empty reply" when the
    /// rpc returns null for a blank body. On any exception it returns a new R carrying that
    /// exception in HttpException. Callers therefore always get a reply object and tell transport
    /// failure from server refusal by HttpException.
    /// </summary>
    async Task<R> Call<R, T>(List<NameValue> fields) where R : KickbackResponse<T>, new() {
      try {
        return await _rpc.Call<R>(fields) ?? new R { Message = "Empty reply" };
      } catch (Exception e) {
        Warn(e, fields);
        return new R { HttpException = e, Message = e.Message };
      }
    }

    Task<KickbackResponse<T>> Call<T>(List<NameValue> fields) => Call<KickbackResponse<T>, T>(fields);

    #endregion

    public Task<KickbackResponse<CardFromPhoneResponse>> CardFromPhone(string phone) {
      var fields = NewCall(ApiCall.CARD_FROM_PHONE);
      fields.AddIfNotNull(ApiField.PHONE, phone);
      return Call<CardFromPhoneResponse>(fields);
    }

    public Task<KickbackResponse<object>> CheckRegistered(string cardnumber) =>
      Call<object>(NewCall(ApiCall.CHECK_REGISTERED, cardnumber));

    public Task<KickbackResponse<object>> ValidateCard(string cardnumber) =>
      Call<object>(NewCall(ApiCall.VALIDATE_CARD, cardnumber));

    public Task<KickbackResponse<GetBalanceResponse>> GetBalance(string cardnumber) =>
      Call<GetBalanceResponse>(NewCall(ApiCall.GET_BALANCE, cardnumber));

    List<NameValue> MemberCall(string call, string cardnumber, string pin, string lastName, string firstName) {
      var fields = NewCall(call, cardnumber);
      fields.AddIfNotNull(ApiField.PIN, pin);
      fields.AddIfNotNull(ApiField.LAST_NAME, lastName);
      fields.AddIfNotNull(ApiField.FIRST_NAME, firstName);
      return fields;
    }

    public Task<KickbackResponse<Dictionary<string, string>>> GetInfo(string cardnumber, string pin, string lastName, string firstName) =>
      Call<Dictionary<string, string>>(MemberCall(ApiCall.GET_INFO, cardnumber, pin, lastName, firstName));

    public Task<KickbackResponse<List<Issue>>> GetIssues(string cardnumber, string pin, string lastName, string firstName) =>
      Call<List<Issue>>(MemberCall(ApiCall.GET_ISSUES, cardnumber, pin, lastName, firstName));

    public Task<KickbackResponse<List<Redemption>>> GetRedeem(string cardnumber, string pin, string lastName, string firstName) =>
      Call<List<Redemption>>(MemberCall(ApiCall.GET_REDEEM, cardnumber, pin, lastName, firstName));

    /// <summary>
    /// -1 means "not given", so companyId and limit are sent only when the caller set them. Any
    /// other value, 0 included, goes as an invariant-culture integer.
    /// </summary>
    public Task<GetLocationsInBoxResponse> GetLocationsInBox(BoundingBox bounds, int companyId = -1, int limit = -1) {
      var fields = NewCall(ApiCall.GET_LOCATIONS_IN_BOX);
      AddBox(fields, bounds.NorthernLatitude, bounds.SouthernLatitude, bounds.WesternLongitude, bounds.EasternLongitude);
      if (companyId != -1) fields.Add(new NameValue(ApiField.COMPANY_ID, companyId.ToString(CultureInfo.InvariantCulture)));
      if (limit != -1) fields.Add(new NameValue(ApiField.LIMIT, limit.ToString(CultureInfo.InvariantCulture)));
      return Call<GetLocationsInBoxResponse, object>(fields);
    }

    public Task<KickbackResponse<List<Offer>>> GetCardholderOffersLocationsInBox(string cardnumber, BoundingBox box, string ageVerified = "") {
      var fields = NewCall(ApiCall.GET_CARDHOLDER_OFFERS_LOCATIONS_IN_BOX, cardnumber);
      AddBox(fields, box.NorthernLatitude, box.SouthernLatitude, box.WesternLongitude, box.EasternLongitude);
      fields.AddIfNotNull(ApiField.AGE_VERIFIED, ageVerified);
      return Call<List<Offer>>(fields);
    }

    public Task<GetLocationsForOffersResponse> GetLocationsForOfferInBox(string cardnumber, string triggerId,
      double northernlat, double southernlat, double westernlong, double easternlong) {
      var fields = NewCall(ApiCall.GET_LOCATIONS_FOR_OFFER_INBOX, cardnumber);
      fields.AddIfNotNull(ApiField.TRIGGER_ID, triggerId);
      AddBox(fields, northernlat, southernlat, westernlong, easternlong);
      return Call<GetLocationsForOffersResponse, List<OfferLocation>>(fields);
    }

    public Task<GetLocationsForOffersResponse> GetLocationsForOfferInBox(string cardnumber, string triggerId, BoundingBox bounds) =>
      GetLocationsForOfferInBox(cardnumber, triggerId, bounds.NorthernLatitude, bounds.SouthernLatitude, bounds.WesternLongitude, bounds.EasternLongitude);

    /// <summary>
    /// Register, RegisterAndDispense and RegisterUniquePhone differ only in the call name; the
    /// form's values follow NewCall's fields through AddAll.
    /// </summary>
    public Task<KickbackResponse<object>> Register(IEnumerable<NameValue> values) =>
      Call<object>(AddAll(NewCall(ApiCall.REGISTER), values));

    public Task<KickbackResponse<object>> RegisterAndDispense(IEnumerable<NameValue> values) =>
      Call<object>(AddAll(NewCall(ApiCall.REGISTER_AND_DISPENSE), values));

    public Task<KickbackResponse<object>> RegisterUniquePhone(IEnumerable<NameValue> values) =>
      Call<object>(AddAll(NewCall(ApiCall.REGISTER_UNIQUE_PHONE), values));

    /// <summary>
    /// Card number and pin come only from the parameters: matching entries in values are filtered
    /// out before AddAll, so the form cannot send a second cardnumber or pin.
    /// </summary>
    public Task<KickbackResponse<object>> Update(string cardnumber, string pin, IEnumerable<NameValue> values) {
      var fields = NewCall(ApiCall.UPDATE, cardnumber);
      fields.AddIfNotNull(ApiField.PIN, pin);
      AddAll(fields, values?.Where(v => v?.Name != ApiField.CARDNUMBER && v?.Name != ApiField.PIN));
      // The server takes the opt-ins only as flag1; opt-in keys without one mean no opt-in, while
      // values without opt-ins (age checks) go without flag1, so the member's opt-ins stay.
      if (!fields.Any(f => f.Name == ApiField.FLAG1) && fields.Any(f => f.Name == ApiField.MOBILE_OPT_IN || f.Name == ApiField.EMAIL_OPT_IN)) {
        // Example: values holding an email opt-in key but no flag1 gain flag1 "none". Values that
        // already hold flag1 keep theirs, and no second one is added.
        fields.Add(new NameValue(ApiField.FLAG1, "none"));
      }
      return Call<object>(fields);
    }

    public Task<KickbackResponse<object>> UpdateOptInStatus(string cardnumber, string flag1) {
      var fields = NewCall(ApiCall.UPDATE_OPT_IN_STATUS, cardnumber);
      fields.AddIfNotNull(ApiField.FLAG1, flag1);
      return Call<object>(fields);
    }

    public Task<KickbackResponse<object>> HasActivationCode(string cardnumber) =>
      Call<object>(NewCall(ApiCall.HAS_ACTIVATION_CODE, cardnumber));

    public Task<KickbackResponse<object>> VerifyActivationCode(string cardNumber, string activationCode) {
      var fields = NewCall(ApiCall.VERIFY_ACTIVATION_CODE, cardNumber);
      fields.AddIfNotNull(ApiField.ACTIVATION_CODE, activationCode);
      return Call<object>(fields);
    }

    /// <summary>
    /// Unlike Call, this returns null on any exception, and also when the rpc returns null for a
    /// blank body, so callers check for null before reading StatusCode.
    /// </summary>
    public async Task<GetFeaturedPromotionResponse> GetFeaturedPromotion() {
      var fields = NewCall(ApiCall.GET_FEATURED_PROMOTION);
      try {
        return await _rpc.Call<GetFeaturedPromotionResponse>(fields);
      } catch (Exception e) {
        Warn(e, fields);
        return null;
      }
    }

    public Task<GetEnrollmentConfigResponse> GetEnrollmentConfig() =>
      Call<GetEnrollmentConfigResponse, object>(NewCall(ApiCall.GET_ENROLLMENT_CONFIG));

    public Task<KickbackResponse<Dictionary<string, string>>> GetProgramProperties() =>
      Call<Dictionary<string, string>>(NewCall(ApiCall.GET_PROGRAM_PROPERTIES));

    public Task<KickbackResponse<object>> SendResetPinLink(string cardNumber) =>
      Call<object>(NewCall(ApiCall.SEND_RESET_PIN_LINK, cardNumber));

    public Task<KickbackResponse<List<Club>>> GetCardClubStatus(string cardNumber) =>
      Call<List<Club>>(NewCall(ApiCall.GET_CARD_CLUB_STATUS, cardNumber));

    public async Task<JwtLoginResponse> Login(List<NameValue> fields) {
      // Sent without the old token, so an expired one cannot turn the login itself into a 401.
      _rpc.Token = null;
      // Only success stores a token. After a failed login the token stays null, so later calls go
      // without Authorization until a login succeeds.
      var response = await Call<JwtLoginResponse, object>(AddAll(NewCall(ApiCall.LOGIN), fields));
      if (response.Succeeded) {
        _rpc.Token = response.Token;
        // A null token is stored as empty, the same value the IsLoggedIn setter writes on
        // sign-out.
        await _secureStorage.SetAsync(StorageId.Token, response.Token ?? string.Empty);
        IsLoggedIn = true;
      }
      return response;
    }

    /// <summary>
    /// Rebuilds a login from secure storage. It returns false without contacting the server when no
    /// pin is saved, or when neither a card nor a mobile is saved. Otherwise it sends one
    /// identifier (card before mobile), at most one name (last before first) and the pin.
    /// </summary>
    public async Task<bool> LogInWithSavedParams(bool isReLogInToUpdatTocken = false) {
      var pin = await _secureStorage.GetAsync(StorageId.Password);
      if (string.IsNullOrEmpty(pin)) {
        return false;
      }
      var card = await _secureStorage.GetAsync(StorageId.CardNumber);
      var mobile = await _secureStorage.GetAsync(StorageId.Mobile);
      var lastName = await _secureStorage.GetAsync(StorageId.LastName);
      var firstName = await _secureStorage.GetAsync(StorageId.FirstName);
      if (string.IsNullOrEmpty(card) && string.IsNullOrEmpty(mobile)) {
        return false;
      }
      var fields = new List<NameValue>();
      if (!string.IsNullOrEmpty(card))
        fields.Add(new NameValue(ApiField.CARDNUMBER, card));
      else
        fields.Add(new NameValue(ApiField.MOBILE, mobile));
      if (!string.IsNullOrEmpty(lastName))
        fields.Add(new NameValue(ApiField.LAST_NAME, lastName));
      else
        fields.AddIfNotNull(ApiField.FIRST_NAME, firstName);
      fields.Add(new NameValue(ApiField.PIN, pin));

      var response = await Login(fields);
      // Rejected saved credentials while refreshing the token mean the member is signed out.
      if (isReLogInToUpdatTocken && !response.Succeeded && response.HttpException == null) {
        // Only a server refusal clears the login and its token, because that reply carries no
        // HttpException. A network failure leaves both, so the next 401 tries again.
        IsLoggedIn = false;
      }
      return response.Succeeded;
    }

    public Task<KickbackResponse<object>> UpdateFirebaseToken(string cardNumber, string token, bool optin) {
      var fields = NewCall(ApiCall.UPDATE_DEVICE_TOKEN, cardNumber);
      fields.AddIfNotNull(ApiField.TOKEN, token);
      fields.Add(new NameValue(ApiField.PUSH_OPT_IN, optin ? "1" : "0"));
      return Call<object>(fields);
    }

    public Task<KickbackResponse<object>> ApplyPromoCode(string cardNumber, string promoCode) {
      var fields = NewCall(ApiCall.APPLY_PROMO_CODE, cardNumber);
      fields.AddIfNotNull(ApiField.PROMO_CODE, promoCode);
      return Call<object>(fields);
    }

    public Task<KickbackResponse<object>> SendOfferNotification(string cardNumber, string locationId, string token) {
      var fields = NewCall(ApiCall.SEND_OFFER_NOTIFICATION, cardNumber);
      fields.AddIfNotNull(ApiField.GEOFENCE_LOCATION_ID, locationId);
      fields.AddIfNotNull(ApiField.TOKEN, token);
      return Call<object>(fields);
    }

    public Task<KickbackResponse<object>> UpdateClips(string cardNumber, string offerId, string clipAction) {
      var fields = NewCall(ApiCall.UPDATE_CLIPS, cardNumber);
      fields.AddIfNotNull(ApiField.OFFER_ID, offerId);
      fields.AddIfNotNull(ApiField.ACTION, clipAction);
      return Call<object>(fields);
    }

    /// <summary>
    /// Parses the raw reply itself. A status other than Success, a missing status, or any exception
    /// gives null, while success without member groups gives an empty sequence. Null therefore
    /// means failure and empty means none.
    /// </summary>
    public async Task<IEnumerable<MemberGroup>> GetMemberGroups(string cardNumber) {
      var fields = NewCall(ApiCall.GET_MEMBER_GROUPS, cardNumber);
      try {
        var json = JObject.Parse(await _rpc.Request(fields));
        if (json.Value<int?>("status") != (int)KickbackStatusCode.Success)
          return null;
        return json.ToObject<MemberGroupResponse>().MemberGroup?.Values ?? Enumerable.Empty<MemberGroup>();
      } catch (Exception e) {
        Warn(e, fields);
        return null;
      }
    }

    /// <summary>
    /// delete_data is always sent: 1 when deleteData is true, 0 otherwise.
    /// </summary>
    public Task<KickbackResponse<object>> DeleteAccount(string cardNumber, bool deleteData) {
      var fields = NewCall(DELETE_ACCOUNT, cardNumber);
      fields.Add(new NameValue(DELETE_DATA, deleteData ? "1" : "0"));
      return Call<object>(fields);
    }

    /// <summary>
    /// When neither id builder holds text, no request goes out and a local Success reply comes
    /// back, so callers need not check for empty lists. If just one of them holds text, the request
    /// is still sent.
    /// </summary>
    public Task<KickbackResponse<object>> TrackOffers(string cardNumber, StringBuilder offerIds, StringBuilder extIds, string vendorName, string status) {
      var ids = offerIds?.ToString();
      var externalIds = extIds?.ToString();
      if (string.IsNullOrEmpty(ids) && string.IsNullOrEmpty(externalIds)) {
        return Task.FromResult(new KickbackResponse<object> { StatusCode = KickbackStatusCode.Success, Message = "Nothing to track" });
      }
      var fields = NewCall(ApiCall.TRACK_OFFER_SENT, cardNumber);
      fields.AddIfNotNull(ApiField.OFFER_IDS, ids);
      fields.AddIfNotNull(ApiField.EXT_OFFER_IDS, externalIds);
      fields.AddIfNotNull(ApiField.VENDOR_NAME, vendorName);
      fields.AddIfNotNull(ApiField.STATUS, status);
      return Call<object>(fields);
    }

    public Task<KickbackResponse<List<Offer>>> GetPublicOffers() =>
      Call<List<Offer>>(NewCall(ApiCall.GET_PUBLIC_OFFERS));

    public Task<KickbackResponse<object>> ConfirmPhone(string cardNumber, string phone, string phone_confirmation_token) {
      var fields = NewCall(ApiCall.CONFIRM_PHONE, cardNumber);
      fields.AddIfNotNull(ApiField.MOBILE, phone);
      fields.AddIfNotNull(ApiField.PHONE_CONFIRMATION_TOKEN, phone_confirmation_token);
      return Call<object>(fields);
    }

    public Task<KickbackResponse<object>> SendPhoneVerification(string cardNumber, string phone) {
      var fields = NewCall(ApiCall.SEND_PHONE_VERIFICATION, cardNumber);
      fields.AddIfNotNull(ApiField.MOBILE, phone);
      return Call<object>(fields);
    }

    public Task<KickbackResponse<List<CatalogOffer>>> GetCatalogOffers() =>
      Call<List<CatalogOffer>>(NewCall(ApiCall.GET_CATALOG_OFFERS));
  }
}
