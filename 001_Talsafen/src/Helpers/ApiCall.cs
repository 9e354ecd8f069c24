/*
 * String names for the loyalty API calls, collected in one static class so every caller shares one
 * spelling. The values mix lowercase, snake_case and PascalCase. Each must stay exactly as
 * written, because a change of case alone makes a different string.
 */
namespace Talsafen.Helpers {
  public static class ApiCall {
    public const string CALL = "call";
    public const string VALIDATE_CARD = "validateCard";
    public const string CHECK_REGISTERED = "check_registered";
    public const string VERIFY_PIN = "verifyPin";
    public const string GET_INFO = "getinfo";
    public const string GET_ISSUES = "getissues";
    public const string GET_REDEEM = "getredeem";
    public const string GET_BALANCE = "getbalance";
    public const string GET_PUNCH_STATUS = "getpunchstatus";
    /// <summary>
    /// GET_LOCATIONS_IN_BOX shares its name with IKickbackApi.GetLocationsInBox. GET_LOCATIONS
    /// below is a separate, shorter string.
    /// </summary>
    public const string GET_LOCATIONS_IN_BOX = "getlocationsinbox";
    public const string GET_LOCATIONS = "getlocations";
    public const string UPDATE = "update";
    public const string REGISTER = "register";
    public const string SECURITY_QUESTIONS = "securityquestions";
    public const string GET_OPT_IN_STATUS = "get_opt_in_status";
    /// <summary>
    /// Parallels IKickbackApi.UpdateOptInStatus by name, while GET_OPT_IN_STATUS above has no
    /// matching interface method.
    /// </summary>
    public const string UPDATE_OPT_IN_STATUS = "update_opt_in_status";
    public const string CARD_FROM_PHONE = "card_from_phone";
    public const string GET_PARENT_CONTRIBUTIONS = "getParentContributions";
    public const string EXPORT_CUSTOMERS = "exportCustomers";
    public const string FORGOT_PIN = "forgotpin";
    public const string CHANGE_PIN = "changepin";
    public const string MY_SECURITY_QUESTIONS = "mysecurityquestions";
    public const string DEACTIVATE = "deactivate";
    public const string REDEEM = "redeem";
    public const string REDEEM_REWARD = "redeemreward";
    public const string ISSUE_POINTS = "issuepoints";
    public const string TRANSFER_CARD = "transfercard";
    public const string TRANSFER_POINTS = "transferpoints";
    public const string REPLACE_CARD = "replacecard";
    public const string ADD_PARENT_CARD = "addParentCard";
    public const string REMOVE_PARENT = "removeParent";
    public const string LIST_REWARDS = "listrewards";
    public const string AWARD_BONUS = "awardbonus";
    public const string SET_PUNCH = "setpunch";
    public const string GET_GIFT_CARD_BALANCE = "get_gift_card_balance";
    public const string REGISTER_CONTEST_ENTRY = "register_contest_entry";
    public const string HR_APP_SUBMIT = "hrappsubmit";
    public const string FETCH_CALLS_LOG = "fetch_api_calls_log";
    public const string LOG_CALLS = "log_api_calls";
    /// <summary>
    /// From here on several values switch to PascalCase, such as GetProgramProperties, while
    /// others, such as locationfromstoreid, stay lowercase.
    /// </summary>
    public const string GET_PROGRAM_PROPERTIES = "GetProgramProperties";
    public const string LOCATIONS_FROM_STORE_ID = "locationfromstoreid";
    public const string HAS_ACTIVATION_CODE = "hasactivationcode";
    public const string VERIFY_ACTIVATION_CODE = "verifyactivationcode";
    /// <summary>
    /// These two box lookups differ in style: the first is fully lowercase and the second is
    /// snake_case. They parallel GetCardholderOffersLocationsInBox and GetLocationsForOfferInBox by
    /// name only.
    /// </summary>
    public const string GET_CARDHOLDER_OFFERS_LOCATIONS_IN_BOX = "getcardholderofferslocationsinbox";
    public const string GET_LOCATIONS_FOR_OFFER_INBOX = "get_locations_for_offer_inbox";
    public const string REGISTER_AND_DISPENSE = "RegisterAndDispense";
    public const string REGISTER_UNIQUE_PHONE = "RegisterUniquePhone";
    public const string GET_FEATURED_PROMOTION = "get_featured_promotion";
    public const string GET_ENROLLMENT_CONFIG = "GetEnrollmentConfig";
    public const string SEND_RESET_PIN_LINK = "SendResetPinLink";
    public const string GET_CARD_CLUB_STATUS = "GetCardClubStatus";
    public const string LOGIN = "Login";
    public const string CHECK_PHONE_USED = "CheckPhoneUsed";
    public const string UPDATE_DEVICE_TOKEN = "UpdateDeviceToken";
    /// <summary>
    /// applypromocode and updateClips break the PascalCase run around them, so copy the values
    /// rather than infer them from the constant names.
    /// </summary>
    public const string APPLY_PROMO_CODE = "applypromocode";
    public const string SEND_OFFER_NOTIFICATION = "SendOfferNotification";
    public const string UPDATE_CLIPS = "updateClips";
    public const string CREATE_WALLET_CARD = "createWalletCard";
    public const string GET_PUBLIC_OFFERS = "GetPublicOffers";
    public const string GET_MEMBER_GROUPS = "GetMemberGroups";
    public const string TRACK_OFFER_SENT = "TrackOfferSent";
    /// <summary>
    /// confirmphone is lowercase between PascalCase neighbours, even though the interface method is
    /// ConfirmPhone.
    /// </summary>
    public const string CONFIRM_PHONE = "confirmphone";
    public const string SEND_PHONE_VERIFICATION = "SendPhoneVerification";
    public const string GET_CATALOG_OFFERS = "GetCatalogOffers";
  }
}
