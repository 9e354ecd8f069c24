/*
 * Route names for app navigation, mostly lowercase or camelCase segments, plus one composed
 * absolute route.
 */
namespace Talsafen.Helpers {
  public static class NavigationId {
    public const string LANDING = "landing";
    public const string DASHBOARD = "dashboard";
    public const string LOGIN = "login";
    public const string MENU = "menu";
    public const string MAIN = "main";
    /// <summary>
    /// Concatenated at compile time to "/main/navigation/dashboard". The middle segment is written
    /// out rather than taken from NAVIGATION, so changing NAVIGATION leaves this route unchanged.
    /// </summary>
    public const string NEW_MAIN_DASHBOARD = "/" + MAIN + "/navigation" + "/" + DASHBOARD;
    public const string HOME = "home";
    public const string LOCATIONS = "locations";
    public const string PROFILE = "profile";
    public const string MORE = "more";
    public const string NAVIGATION = "navigation";
    public const string TRANSACTION_HISTORY = "transactionHistory";
    public const string ABOUT = "about";
    public const string TERMS = "terms";
    public const string CONTACT = "contact";
    public const string WEB = "web";
    public const string WEB_POPUP = "webPopup";
    /// <summary>
    /// LOG_OUT is the only snake_case value here, "log_out".
    /// </summary>
    public const string LOG_OUT = "log_out";
    public const string ACTIVATION = "activation";
    public const string ENROLLMENT = "enrollment";
    public const string LIGHT_POPUP = "lightPopup";
    public const string POPUP = "popup";
    public const string OFFERS = "offers";
    public const string CLUB_DETAILS = "clubDetails";
    public const string QR_CODE = "qrCode";
    public const string DELIVERY = "delivery";
    public const string PROMO_CODE_POPUP = "promoCodePopup";
    public const string OFFER_DETAILS = "offerDetails";
    public const string WALLET = "wallet";
    public const string PAYMENT = "payment";
    /// <summary>
    /// The value is just "splash", without the Page suffix of the constant name.
    /// </summary>
    public const string SPLASH_PAGE = "splash";
    public const string BARCODE = "barcode";
    public const string TUTORIAL_POPUP = "tutorialPopup";
    public const string CATALOG_OFFERS_PAGE = "catalogOffersPage";
  }
}
