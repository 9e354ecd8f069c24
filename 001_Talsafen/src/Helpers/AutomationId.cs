/*
 * AutomationId strings for Xamarin.Forms views, which UI tests use to find elements. They are
 * grouped by page: login, home, offers, clubs, location search, user info, enrollment and the
 * password popup. Several values drop the page prefix of their constant name, and a few values are
 * shared between constants.
 */
namespace Talsafen.Helpers {
  public static class AutomationId {
    public const string LOGIN_BUTTON = "LoginButton";
    public const string SIGN_UP_BUTTON = "SignUpButton";
    public const string CARD_NUMBER_ENTRY = "CardNumberEntry";
    /// <summary>
    /// The value omits the LoginPage prefix. By contrast, CARD_NUMBER_ENTRY's "CardNumberEntry"
    /// stays distinct from ENROLLMENT_CARD_NUMBER_ENTRY's "ProfileCardNumberEntry".
    /// </summary>
    public const string LOGIN_PAGE_PASSWORD_ENTRY = "PasswordEntry";
    /// <summary>
    /// ENROLLMENT_LAST_NAME_ENTRY also holds "LastNameEntry", so a lookup by this id cannot tell
    /// the two views apart when both are present.
    /// </summary>
    public const string LOGIN_PAGE_LAST_NAME_ENTRY = "LastNameEntry";
    public const string LOGIN_PAGE_FORGOT_PIN = "ForgotPinButton";
    public const string LOGIN_PAGE_LOGO = "LoginPageLogo";
    public const string HOME_POINTS_LABEL = "HomePointsLabel";
    public const string HOME_POINTS_DESCRIPTION = "HomePointsDescription";
    public const string HOME_BARCODE = "HomeBarcode";
    public const string HOME_OFFERS_BANNER = "HomeOffersBanner";
    public const string HOME_CLUBS_CAROUSEL = "HomeClubsCarousel";
    public const string HOME_LOCATIONS_BUTTON = "HomeLocationsButton";
    public const string OFFERS_HEADER = "OffersHeader";
    public const string OFFERS_LIST = "OffersList";
    public const string OFFERS_ERROR = "OffersError";
    public const string CLUBS_NAME = "ClubName";
    public const string LOCATION_SEARCH_BUTTON = "LocationSearchButton";
    public const string LOCATION_SEARCH_ENTRY = "LocationSearchEntry";
    public const string USER_INFO_FIELDS = "UserInfoFields";
    public const string USER_INFO_INFO_LABEL = "InfoLabel";
    public const string USER_INFO_ADDRESS1_ENTRY = "Address1Entry";
    public const string USER_INFO_ADDRESS2_ENTRY = "Address2Entry";
    public const string USER_INFO_CITY_ENTRY = "CityEntry";
    public const string USER_INFO_STATE_PICKER = "StatePicker";
    public const string USER_INFO_ZIP_ENTRY = "ZipEntry";
    public const string USER_INFO_COUNTRY_PICKER = "CountryPicker";
    public const string USER_INFO_EMAIL_ENTRY = "EmailEntry";
    public const string USER_INFO_EMAIL_SWITCH = "EmailSwitch";
    public const string USER_INFO_ALCOHOL_SWITCH = "AlcoholSwitch";
    public const string USER_INFO_TOBACCO_SWITCH = "TobaccoSwitch";
    /// <summary>
    /// USER_INFO_PHONE_ENTRY and USER_INFO_MOBILE_ENTRY both hold "MobileEntry", so they name the
    /// same id.
    /// </summary>
    public const string USER_INFO_PHONE_ENTRY = "MobileEntry";
    public const string USER_INFO_MOBILE_ENTRY = "MobileEntry";
    public const string USER_INFO_MOBILE_SWITCH = "MobileSwitch";
    public const string USER_INFO_SUBMIT_BUTTON = "ProfileSubmitButton";
    public const string ENROLLMENT_PREFIX_PICKER = "PrefixPicker";
    public const string ENROLLMENT_FIRST_NAME_ENTRY = "FirstNameEntry";
    public const string ENROLLMENT_MIDDLE_NAME_ENTRY = "MiddleNameEntry";
    public const string ENROLLMENT_LAST_NAME_ENTRY = "LastNameEntry";
    /// <summary>
    /// The enrollment pin and verify pin values carry a Profile prefix, unlike the name entries
    /// above them.
    /// </summary>
    public const string ENROLLMENT_PIN_ENTRY = "ProfilePinEntry";
    public const string ENROLLMENT_VERIFY_PIN_ENTRY = "ProfileVerifyPinEntry";
    public const string ENROLLMENT_CARD_NUMBER_ENTRY = "ProfileCardNumberEntry";
    public const string ENROLLMENT_ACTIVATION_CODE_ENTRY = "ActivationCodeEntry";
    public const string ENROLLMENT_SEGMENTED_CONTROL = "SegmentedControl";
    /// <summary>
    /// The popup values say "Pin" while their constant names say PASSWORD.
    /// </summary>
    public const string PASSWORD_POPUP_PASSWORD_ENTRY = "PinEntry";
    public const string PASSWORD_POPUP_SUBMIT_BUTTON = "PinSubmitButton";
  }
}
