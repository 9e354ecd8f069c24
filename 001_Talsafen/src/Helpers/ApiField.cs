/*
 * Field name strings for the loyalty API's name-value parameters. They cover credentials, profile
 * and address, opt-ins, location queries, offers and phone confirmation. Case styles vary between
 * fields, and a few constants share one value, so look up each value rather than infer it from the
 * constant's name.
 */
namespace Talsafen.Helpers {
  public static class ApiField {
    // Named to match parameter of REST API Call
    public const string USER = "user";
    public const string PASSWORD = "pass";
    public const string CARDNUMBER = "cardnumber";
    public const string ACTIVATION_CODE = "ActivationCode";
    public const string PIN = "PIN";
    public const string LAST_NAME = "LastName";
    public const string FIRST_NAME = "FirstName";
    public const string BIRTH_DATE = "BirthDate";
    public const string MOTHERS_MAIDEN = "MothersMaiden";
    public const string SECURITY1_ID = "security1_id";
    public const string SECURITY1_ANSWER = "security1_answer";
    public const string SECURITY2_ID = "security2_id";
    public const string SECURITY2_ANSWER = "security2_answer";
    /// <summary>
    /// FLAG1 and FLAG1_OPT_IN below both hold "flag1", so either one yields the same field.
    /// </summary>
    public const string FLAG1 = "flag1";
    public const string EMAIL = "Email";
    public const string DRIVERS_LICENSE = "DriversLicense";
    /// <summary>
    /// MOBILE is "mobile" and PHONE below is "phone"; these are two different strings.
    /// </summary>
    public const string MOBILE = "mobile";
    public const string ADDRESS1 = "Address1";
    public const string ADDRESS2 = "Address2";
    public const string CITY = "City";
    public const string STATE = "State";
    public const string ZIP = "Zip";
    public const string COUNTRY = "Country";
    public const string GENDER = "gender";
    public const string MIDDLE_NAME = "MiddleName";
    public const string PREFIX = "Prefix";
    public const string PHONE = "phone";
    public const string LOCATION_ENROLLED = "LocationEnrolled";
    public const string PROMO_ID = "PromoID";
    public const string FLAG1_OPT_IN = "flag1";

    public const string LOCATION_ID = "locationID";
    public const string COMPANY_ID = "companyId";
    public const string TRIGGER_ID = "triggerID";
    public const string DISTANCE = "distance";
    public const string PARENT_CARD = "parentcard";
    public const string BARCODE = "barcode";
    public const string DEEPLINK_TEMPLATE = "deeplinktemplate";
    public const string LIMIT = "limit";
    /// <summary>
    /// These four values match the coordinate parameter names of
    /// IKickbackApi.GetLocationsForOfferInBox.
    /// </summary>
    public const string NORTHERN_LATITUDE = "northernlat";
    public const string SOUTHERN_LATITUDE = "southernlat";
    public const string WESTERN_LONGITUDE = "westernlong";
    public const string EASTERN_LONGITUDE = "easternlong";
    public const string EMAIL_OPT_IN = "email_opt_in";
    public const string MOBILE_OPT_IN = "mobile_opt_in";
    public const string PAYMENT_ENABLED = "payment_enabled";
    public const string DISPLAY_PAYMENT = "display_zipline";
    /// <summary>
    /// This is the only value here that begins with an underscore.
    /// </summary>
    public const string OPT_IN_RESPONSE = "_optInResponse";
    public const string SECURITY_QUESTIONS = "SecurityQuestions";
    /// <summary>
    /// nameof yields the constant's own name, so ISSUES and BALANCE hold the uppercase texts
    /// "ISSUES" and "BALANCE".
    /// </summary>
    public const string ISSUES = nameof(ISSUES);
    public const string BALANCE = nameof(BALANCE);
    public const string ALCOHOL_OFFERS = "alcohol_offers";
    public const string TOBACCO_OFFERS = "tobacco_offers";
    public const string AGE_CHECKER_UID = "age_checker_uid";
    public const string AGE_VERIFIED = "age_verified";
    public const string PHONE_CONFIRMED_AT = "phone_confirmed_at";
    /// <summary>
    /// Same spelling as the phone_confirmation_token parameter of IKickbackApi.ConfirmPhone.
    /// </summary>
    public const string PHONE_CONFIRMATION_TOKEN = "phone_confirmation_token";
    

    public const string OVER_21 = "over21";
    public const string VERIFIED_AT = "verified_at";
    public const string NUMBER = "number";
    public const string TOKEN = "token";
    public const string MOBILE_APP = "mobileapp";

    public const string PUSH_OPT_IN = "optin";

    public const string PROMO_CODE = "promocode";

    /// <summary>
    /// "locationid" differs from LOCATION_ID's "locationID" only in case.
    /// </summary>
    public const string GEOFENCE_LOCATION_ID = "locationid";

    public const string OFFER_ID = "offerId";

    /// <summary>
    /// OFFER_IDS and EXT_OFFER_IDS parallel the offerIds and extIds parameters of TrackOffers, but
    /// the second value is "externalIds", not "extIds".
    /// </summary>
    public const string OFFER_IDS = "offerIds";

    public const string EXT_OFFER_IDS = "externalIds";

    public const string VENDOR_NAME = "vendorName";

    public const string ACTION = "action";

    public const string OFFER_TYPE = "offerType";

    public const string STATUS = "status";

    public const string CHANNEL = "channel";
    public const string MOBILE_APP_SKIN = "mobile_app_skin";
    public const string UNIQUE_PHONE_NUMBERS = "unique_phone_numbers";
  }
}
