/*
 * Declares the loyalty card service client and the result codes it reports. Its calls cover card
 * lookup, balance, profile, offers and locations in a bounding box, enrollment, login and
 * notifications. Most calls return a KickbackResponse wrapping the payload type. A few return a
 * dedicated response type, a bool or a list of member groups. IsLoggedIn is readable and writable
 * state that sits beside Login and LogInWithSavedParams.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Talsafen.Api.Responses;
using Talsafen.Models;
using static Talsafen.Services.OffersService;

namespace Talsafen.Api
{
  /// <summary>
  /// Codes below zero come before Success at 0, and the positive codes skip 3. InvalidToken reuses
  /// the HTTP Unauthorized value, 401, so casting an HTTP 401 status to this enum yields
  /// InvalidToken.
  /// </summary>
  public enum KickbackStatusCode
  {
    CardNotRegistered = -2,
    StatusWasNotSet = -1,
    Success = 0,
    CanceledOrInvalidCard = 1,
    AlreadyEnrolled = 2,
    FatalError = 4,
    NotEnrolled = 5,
    DuplicatePhone = 6,
    PhoneVerificationRequired = 7,
    InvalidToken = (int)HttpStatusCode.Unauthorized
  };

  /// <summary>
  /// High is 0 and Normal is 1, so default(SecurityMode) is High.
  /// </summary>
  public enum SecurityMode
  {
    High,
    Normal
  }

  public interface IKickbackApi
  {
    bool IsLoggedIn { get; set; }

    Task<KickbackResponse<CardFromPhoneResponse>> CardFromPhone(string phone);

    Task<KickbackResponse<object>> CheckRegistered(string cardnumber);

    Task<KickbackResponse<GetBalanceResponse>> GetBalance(string cardnumber);

    Task<KickbackResponse<Dictionary<string, string>>> GetInfo(string cardnumber, string pin, string lastName, string firstName);
    Task<KickbackResponse<List<Issue>>> GetIssues(string cardnumber, string pin, string lastName, string firstName);

    /// <summary>
    /// Callers that omit companyId or limit send -1 for each.
    /// </summary>
    Task<GetLocationsInBoxResponse> GetLocationsInBox(BoundingBox bounds, int companyId = -1, int limit = -1);

    /// <summary>
    /// ageVerified is passed as a string and defaults to empty.
    /// </summary>
    Task<KickbackResponse<List<Offer>>> GetCardholderOffersLocationsInBox(string cardnumber, BoundingBox box,
      string ageVerified = "");

    /// <summary>
    /// This overload takes the box as four separate coordinates; the overload below takes a
    /// BoundingBox instead.
    /// </summary>
    Task<GetLocationsForOffersResponse> GetLocationsForOfferInBox(string cardnumber, string triggerId,
    double northernlat, double southernlat, double westernlong, double easternlong);

      Task<GetLocationsForOffersResponse> GetLocationsForOfferInBox(string cardnumber, string triggerId,
    BoundingBox bounds);

    Task<KickbackResponse<List<Redemption>>> GetRedeem(string cardnumber, string pin, string lastName,  string firstName);

    /// <summary>
    /// Register, RegisterAndDispense and RegisterUniquePhone all take the same enumerable of
    /// name-value pairs and return an untyped response.
    /// </summary>
    Task<KickbackResponse<object>> Register(IEnumerable<NameValue> values);

    Task<KickbackResponse<object>> Update(string cardnumber, string pin, IEnumerable<NameValue> values);

    Task<KickbackResponse<object>> UpdateOptInStatus(string cardnumber, string flag1);

    Task<KickbackResponse<object>> ValidateCard(string cardnumber);

    Task<KickbackResponse<object>> HasActivationCode(string cardnumber);

    Task<KickbackResponse<object>> VerifyActivationCode(string cardNumber, string activationCode);

    Task<KickbackResponse<object>> RegisterAndDispense(IEnumerable<NameValue> values);

    Task<GetFeaturedPromotionResponse> GetFeaturedPromotion();

    Task<GetEnrollmentConfigResponse> GetEnrollmentConfig();

    Task<KickbackResponse<Dictionary<string, string>>> GetProgramProperties();

    Task<KickbackResponse<object>> SendResetPinLink(string cardNumber);

    Task<KickbackResponse<List<Club>>> GetCardClubStatus(string cardNumber);

    /// <summary>
    /// Login takes its input as name-value fields and returns a JWT response. LogInWithSavedParams
    /// returns only a bool, and its flag defaults to false.
    /// </summary>
    Task<JwtLoginResponse> Login(List<NameValue> fields);

    Task<bool> LogInWithSavedParams(bool isReLogInToUpdatTocken = false);

    Task<KickbackResponse<object>> UpdateFirebaseToken(string cardNumber, string token, bool optin);

    Task<KickbackResponse<object>> ApplyPromoCode(string cardNumber, string promoCode);

    Task<KickbackResponse<object>> SendOfferNotification(string cardNumber, string locationId,string token);

    Task<KickbackResponse<object>> UpdateClips(string cardNumber, string offerId, string clipAction);

    Task<IEnumerable<MemberGroup>> GetMemberGroups(string cardNumber);

    Task<KickbackResponse<object>> DeleteAccount(string cardNumber, bool deleteData);

    /// <summary>
    /// Offer ids and external ids arrive as StringBuilders rather than lists, so the caller
    /// assembles each text before the call.
    /// </summary>
    Task<KickbackResponse<object>> TrackOffers(string cardNumber, System.Text.StringBuilder offerIds, System.Text.StringBuilder extIds, string vendorName, string status);

    Task<KickbackResponse<List<Offer>>> GetPublicOffers();
    Task<KickbackResponse<object>> RegisterUniquePhone(IEnumerable<NameValue> values);
    Task<KickbackResponse<object>> ConfirmPhone(string cardNumber, string phone, string phone_confirmation_token);
    Task<KickbackResponse<object>> SendPhoneVerification(string cardNumber, string phone);
    Task<KickbackResponse<List<CatalogOffer>>> GetCatalogOffers();
    /// <summary>
    /// This is the only synchronous member besides IsLoggedIn. It returns a bool, and doGoHome is
    /// false by default.
    /// </summary>
    bool ToastIfNoInternet(bool doGoHome = false);
  }
}
