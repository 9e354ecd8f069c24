/*
 * Looks up localized text by key in the Talsafen.Resx.Strings resources embedded in this assembly,
 * through one ResourceManager that is created on first use and shared by every property. Each
 * string property passes its own name as the key together with the shared Culture, so a property's
 * name and its resource key must stay identical. Culture starts null, which makes every lookup
 * follow the current thread's UI culture; assigning it switches all later reads at once. Nothing
 * is stored here between reads, so each property access runs a fresh GetString call.
 */
namespace Talsafen.Resx {
    /// <summary>
    /// Members are all static; with the constructor internal, code outside this assembly cannot
    /// create instances, and an instance would hold no state anyway.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {

        /// <summary>
        /// Null until the ResourceManager getter first runs, then holds the single manager that
        /// every property reads through.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Stays null unless Culture is assigned; GetString treats a null culture as the thread's
        /// CurrentUICulture at the moment of each call.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// Being internal, this leaves no public constructor, so outside code reaches the text only
        /// through the static members.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Built on first read from the namespace-qualified base name and this class's
                // assembly; if no resources with that name are embedded, GetString calls throw
                // MissingManifestResourceException rather than returning null.
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Talsafen.Resx.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Static, so an assignment changes lookups for every thread; it does not change
        /// CultureInfo.CurrentUICulture or any other resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                // With fr-CA assigned, each key is tried in fr-CA, then fr, then the neutral
                // resources; assigning null returns to the thread's UI culture.
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Reads key "AboutBody"; when neither the chosen culture, its parent cultures nor the
        /// neutral resources hold the key, the result is null, not an exception.
        /// </summary>
        public static string AboutBody {
            get {
                return ResourceManager.GetString("AboutBody", resourceCulture);
            }
        }

        public static string AboutHeader {
            get {
                return ResourceManager.GetString("AboutHeader", resourceCulture);
            }
        }

        /// <summary>
        /// Key matching is case-sensitive because the manager's IgnoreCase is left at false, so an
        /// entry named "abouttabtitle" would not be found here.
        /// </summary>
        public static string AboutTabTitle {
            get {
                return ResourceManager.GetString("AboutTabTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Each read calls GetString again, so after Culture changes, the next read of this
        /// property already returns the new culture's text.
        /// </summary>
        public static string ActivationCodeInvalidErrorMessage {
            get {
                return ResourceManager.GetString("ActivationCodeInvalidErrorMessage", resourceCulture);
            }
        }

        public static string ActivationCodeLabel {
            get {
                return ResourceManager.GetString("ActivationCodeLabel", resourceCulture);
            }
        }

        /// <summary>
        /// An entry stored under this key as a non-string object makes GetString throw
        /// InvalidOperationException instead of converting it.
        /// </summary>
        public static string ActivationCodeMissingError {
            get {
                return ResourceManager.GetString("ActivationCodeMissingError", resourceCulture);
            }
        }

        public static string AgeVerificationContactMissingError {
            get {
                return ResourceManager.GetString("AgeVerificationContactMissingError", resourceCulture);
            }
        }

        /// <summary>
        /// With Culture null on a device whose UI culture is es-MX, the lookup order is es-MX, then
        /// es, then the neutral resources.
        /// </summary>
        public static string AgeVerificationExceptionTitle {
            get {
                return ResourceManager.GetString("AgeVerificationExceptionTitle", resourceCulture);
            }
        }

        public static string AgeVerificationInvalidStateError {
            get {
                return ResourceManager.GetString("AgeVerificationInvalidStateError", resourceCulture);
            }
        }

        /// <summary>
        /// Stored apart from the Title key below; each property returns only its own entry, so one
        /// can be found while the other comes back null.
        /// </summary>
        public static string AgeVerificationPhoneValidationMessage {
            get {
                return ResourceManager.GetString("AgeVerificationPhoneValidationMessage", resourceCulture);
            }
        }

        public static string AgeVerificationPhoneValidationTitle {
            get {
                return ResourceManager.GetString("AgeVerificationPhoneValidationTitle", resourceCulture);
            }
        }

        /// <summary>
        /// With Culture set to CultureInfo.InvariantCulture, this and every other key is read
        /// straight from the neutral resources.
        /// </summary>
        public static string AgeVerificationPhotoIdRequiredMessage {
            get {
                return ResourceManager.GetString("AgeVerificationPhotoIdRequiredMessage", resourceCulture);
            }
        }

        public static string AgeVerificationPhotoIdRequiredTitle {
            get {
                return ResourceManager.GetString("AgeVerificationPhotoIdRequiredTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Returned exactly as stored; this class fills in no values, so any format placeholders in
        /// the entry are left for the caller.
        /// </summary>
        public static string AgeVerificationProcessingMessage {
            get {
                return ResourceManager.GetString("AgeVerificationProcessingMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Reads through the ResourceManager property, whose first access creates the manager;
        /// every later property read reuses that same instance.
        /// </summary>
        public static string ApiTimeoutErrorMessage {
            get {
                return ResourceManager.GetString("ApiTimeoutErrorMessage", resourceCulture);
            }
        }

        public static string CardEntryCardNumberHint {
            get {
                return ResourceManager.GetString("CardEntryCardNumberHint", resourceCulture);
            }
        }

        /// <summary>
        /// The literal passed to GetString, not the property name itself, is what gets matched; the
        /// two agree here and in every property of this class.
        /// </summary>
        public static string CardEntryNumberLengthsError {
            get {
                return ResourceManager.GetString("CardEntryNumberLengthsError", resourceCulture);
            }
        }

        public static string CardEntryProgressMessage {
            get {
                return ResourceManager.GetString("CardEntryProgressMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Message and title keys for the same error are looked up independently, so a culture can
        /// yield a translated message with a neutral-language title.
        /// </summary>
        public static string CardEntrySwipeErrorMessage {
            get {
                return ResourceManager.GetString("CardEntrySwipeErrorMessage", resourceCulture);
            }
        }

        public static string CardEntrySwipeErrorTitle {
            get {
                return ResourceManager.GetString("CardEntrySwipeErrorTitle", resourceCulture);
            }
        }

        public static string CardRegisteredErrorMessage {
            get {
                return ResourceManager.GetString("CardRegisteredErrorMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Culture-specific text comes from satellite resource assemblies of the assembly holding
        /// Strings; a culture with no satellite falls back to the neutral entry.
        /// </summary>
        public static string CatalogOffersHeaderText {
            get {
                return ResourceManager.GetString("CatalogOffersHeaderText", resourceCulture);
            }
        }

        public static string CatalogOffersTitle {
            get {
                return ResourceManager.GetString("CatalogOffersTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Differs from the ClippedButtonText key below by only a few letters; the two are separate
        /// entries and neither falls back to the other.
        /// </summary>
        public static string ClipButtonText {
            get {
                return ResourceManager.GetString("ClipButtonText", resourceCulture);
            }
        }

        public static string ClippedButtonText {
            get {
                return ResourceManager.GetString("ClippedButtonText", resourceCulture);
            }
        }

        public static string ClippedOffersTitle {
            get {
                return ResourceManager.GetString("ClippedOffersTitle", resourceCulture);
            }
        }

        /// <summary>
        /// A null result concatenates as empty text in a C# string join, but calling a method on it
        /// throws NullReferenceException.
        /// </summary>
        public static string ClubDetailsTitle {
            get {
                return ResourceManager.GetString("ClubDetailsTitle", resourceCulture);
            }
        }

        public static string ClubsTabTitle {
            get {
                return ResourceManager.GetString("ClubsTabTitle", resourceCulture);
            }
        }

        public static string ContactTabTitle {
            get {
                return ResourceManager.GetString("ContactTabTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Returns the whole entry as one string; unlike StateList, which parses its own text,
        /// nothing here splits it into separate countries.
        /// </summary>
        public static string CountryList {
            get {
                return ResourceManager.GetString("CountryList", resourceCulture);
            }
        }

        /// <summary>
        /// The digit is part of the key, so CustomDestination1Title, CustomDestination2Title and
        /// CustomDestination3Title are three separate entries, each with its own fallback.
        /// </summary>
        public static string CustomDestination1Title {
            get {
                return ResourceManager.GetString("CustomDestination1Title", resourceCulture);
            }
        }

        public static string CustomDestination2Title {
            get {
                return ResourceManager.GetString("CustomDestination2Title", resourceCulture);
            }
        }

        public static string CustomDestination3Title {
            get {
                return ResourceManager.GetString("CustomDestination3Title", resourceCulture);
            }
        }

        /// <summary>
        /// Keys in this class are plain strings checked only at run time; a key literal that
        /// matches no entry still compiles and returns null on every read.
        /// </summary>
        public static string DeleteAccountButtonText {
            get {
                return ResourceManager.GetString("DeleteAccountButtonText", resourceCulture);
            }
        }

        public static string DeliveryTabTitle {
            get {
                return ResourceManager.GetString("DeliveryTabTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Numbered like the custom destination titles; DeliveryUrl1Title and DeliveryUrl2Title
        /// resolve independently of each other.
        /// </summary>
        public static string DeliveryUrl1Title {
            get {
                return ResourceManager.GetString("DeliveryUrl1Title", resourceCulture);
            }
        }

        public static string DeliveryUrl2Title {
            get {
                return ResourceManager.GetString("DeliveryUrl2Title", resourceCulture);
            }
        }

        /// <summary>
        /// On a German device with no de resources, this returns the neutral entry, since de-DE and
        /// de both miss before the neutral set is tried.
        /// </summary>
        public static string DuplicatePhoneMessage {
            get {
                return ResourceManager.GetString("DuplicatePhoneMessage", resourceCulture);
            }
        }

        public static string EnrollCardNumberLabel {
            get {
                return ResourceManager.GetString("EnrollCardNumberLabel", resourceCulture);
            }
        }

        /// <summary>
        /// A culture can override only some keys; this one is read from the most specific culture
        /// in the chain that contains it.
        /// </summary>
        public static string EnrollProgressTitle {
            get {
                return ResourceManager.GetString("EnrollProgressTitle", resourceCulture);
            }
        }

        public static string EnrollSubmitButton {
            get {
                return ResourceManager.GetString("EnrollSubmitButton", resourceCulture);
            }
        }

        /// <summary>
        /// Agree and cancel dialog buttons are separate entries, so translating one without the
        /// other leaves the other in the neutral language.
        /// </summary>
        public static string EnrollTermsAgreeDialogButton {
            get {
                return ResourceManager.GetString("EnrollTermsAgreeDialogButton", resourceCulture);
            }
        }

        public static string EnrollTermsCancelDialogButton {
            get {
                return ResourceManager.GetString("EnrollTermsCancelDialogButton", resourceCulture);
            }
        }

        public static string EnrollTitle {
            get {
                return ResourceManager.GetString("EnrollTitle", resourceCulture);
            }
        }

        public static string EnrollUnexpectedErrorTitle {
            get {
                return ResourceManager.GetString("EnrollUnexpectedErrorTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Looked up under its own name, separate from the EnrollTitle key above, even though both
        /// names start with "Enroll".
        /// </summary>
        public static string EnrollmentPageTitle {
            get {
                return ResourceManager.GetString("EnrollmentPageTitle", resourceCulture);
            }
        }

        public static string EnrollmentRequiredEnrollNowButton {
            get {
                return ResourceManager.GetString("EnrollmentRequiredEnrollNowButton", resourceCulture);
            }
        }

        public static string EnrollmentRequiredLogInButton {
            get {
                return ResourceManager.GetString("EnrollmentRequiredLogInButton", resourceCulture);
            }
        }

        /// <summary>
        /// Returns one string per culture; any line breaks in it come from the stored entry, since
        /// nothing here inserts any.
        /// </summary>
        public static string EnrollmentRequiredText {
            get {
                return ResourceManager.GetString("EnrollmentRequiredText", resourceCulture);
            }
        }

        /// <summary>
        /// With Culture set to pt-BR, this key is tried in pt-BR, then pt, then the neutral
        /// resources, stopping at the first match.
        /// </summary>
        public static string GeofencePermissionRequestTitle {
            get {
                return ResourceManager.GetString("GeofencePermissionRequestTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Global keys carry no screen prefix but are looked up exactly like the rest;
        /// GlobalCancelButton and GlobalOkButton are distinct entries.
        /// </summary>
        public static string GlobalCancelButton {
            get {
                return ResourceManager.GetString("GlobalCancelButton", resourceCulture);
            }
        }

        public static string GlobalErrorTitle {
            get {
                return ResourceManager.GetString("GlobalErrorTitle", resourceCulture);
            }
        }

        public static string GlobalOkButton {
            get {
                return ResourceManager.GetString("GlobalOkButton", resourceCulture);
            }
        }

        public static string GlobalSubmitButton {
            get {
                return ResourceManager.GetString("GlobalSubmitButton", resourceCulture);
            }
        }

        public static string HasCardEnrollmentButton {
            get {
                return ResourceManager.GetString("HasCardEnrollmentButton", resourceCulture);
            }
        }

        /// <summary>
        /// Accessibility texts come through the same GetString path, so they follow Culture and
        /// fall back the same way as visible labels.
        /// </summary>
        public static string HomeClubImageAccessibilityName {
            get {
                return ResourceManager.GetString("HomeClubImageAccessibilityName", resourceCulture);
            }
        }

        public static string HomeClubsCarouselAccessibilityHelpText {
            get {
                return ResourceManager.GetString("HomeClubsCarouselAccessibilityHelpText", resourceCulture);
            }
        }

        public static string HomeClubsCarouselAccessibilityName {
            get {
                return ResourceManager.GetString("HomeClubsCarouselAccessibilityName", resourceCulture);
            }
        }

        /// <summary>
        /// A culture lacking this entry yields the neutral text, not an empty string, provided the
        /// neutral resources contain the key.
        /// </summary>
        public static string HomeClubsCarouselEmptyText {
            get {
                return ResourceManager.GetString("HomeClubsCarouselEmptyText", resourceCulture);
            }
        }

        public static string HomeTabTitle {
            get {
                return ResourceManager.GetString("HomeTabTitle", resourceCulture);
            }
        }

        public static string LandingLogoAccessibilityName {
            get {
                return ResourceManager.GetString("LandingLogoAccessibilityName", resourceCulture);
            }
        }

        /// <summary>
        /// Nothing here checks for empty text; an entry stored as an empty string comes back empty,
        /// not null.
        /// </summary>
        public static string LocationsNotFound {
            get {
                return ResourceManager.GetString("LocationsNotFound", resourceCulture);
            }
        }

        public static string LocationsSearchHint {
            get {
                return ResourceManager.GetString("LocationsSearchHint", resourceCulture);
            }
        }

        public static string LocationsTitle {
            get {
                return ResourceManager.GetString("LocationsTitle", resourceCulture);
            }
        }

        /// <summary>
        /// The getter changes no state apart from the first-use creation of the manager, so
        /// repeated reads return the same text while Culture stays the same.
        /// </summary>
        public static string LoginForgotPinButton {
            get {
                return ResourceManager.GetString("LoginForgotPinButton", resourceCulture);
            }
        }

        public static string LoginLastNameHint {
            get {
                return ResourceManager.GetString("LoginLastNameHint", resourceCulture);
            }
        }

        public static string LoginLoginButton {
            get {
                return ResourceManager.GetString("LoginLoginButton", resourceCulture);
            }
        }

        public static string LoginPasswordHint {
            get {
                return ResourceManager.GetString("LoginPasswordHint", resourceCulture);
            }
        }

        public static string LoginSignUpButtonText {
            get {
                return ResourceManager.GetString("LoginSignUpButtonText", resourceCulture);
            }
        }

        public static string NeedsCardEnrollmentButton {
            get {
                return ResourceManager.GetString("NeedsCardEnrollmentButton", resourceCulture);
            }
        }

        /// <summary>
        /// When Culture is a neutral culture such as fr, lookup tries fr and then the neutral
        /// resources, never any region-specific entries such as fr-CA.
        /// </summary>
        public static string NetworkErrorMessage {
            get {
                return ResourceManager.GetString("NetworkErrorMessage", resourceCulture);
            }
        }

        public static string OffersBannerText {
            get {
                return ResourceManager.GetString("OffersBannerText", resourceCulture);
            }
        }

        public static string OffersCarouselTitle {
            get {
                return ResourceManager.GetString("OffersCarouselTitle", resourceCulture);
            }
        }

        public static string OffersImageAccessibilityName {
            get {
                return ResourceManager.GetString("OffersImageAccessibilityName", resourceCulture);
            }
        }

        public static string OffersLoadingText {
            get {
                return ResourceManager.GetString("OffersLoadingText", resourceCulture);
            }
        }

        public static string OffersRestrictedButtonText {
            get {
                return ResourceManager.GetString("OffersRestrictedButtonText", resourceCulture);
            }
        }

        public static string PasswordPopupPasswordLabel {
            get {
                return ResourceManager.GetString("PasswordPopupPasswordLabel", resourceCulture);
            }
        }

        public static string PasswordRequest {
            get {
                return ResourceManager.GetString("PasswordRequest", resourceCulture);
            }
        }

        public static string PasswordResetMessage {
            get {
                return ResourceManager.GetString("PasswordResetMessage", resourceCulture);
            }
        }

        public static string PaymentPageTitle {
            get {
                return ResourceManager.GetString("PaymentPageTitle", resourceCulture);
            }
        }

        public static string PaymentTabTitle {
            get {
                return ResourceManager.GetString("PaymentTabTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Each PersonalInfo key is fetched alone; this class groups nothing, so a page showing
        /// several labels makes one GetString call per label.
        /// </summary>
        public static string PersonalInfoAlcoholOptIn {
            get {
                return ResourceManager.GetString("PersonalInfoAlcoholOptIn", resourceCulture);
            }
        }

        public static string PersonalInfoEmailCheckboxLabel {
            get {
                return ResourceManager.GetString("PersonalInfoEmailCheckboxLabel", resourceCulture);
            }
        }

        public static string PersonalInfoFirstNameLabel {
            get {
                return ResourceManager.GetString("PersonalInfoFirstNameLabel", resourceCulture);
            }
        }

        public static string PersonalInfoHasCardMessage {
            get {
                return ResourceManager.GetString("PersonalInfoHasCardMessage", resourceCulture);
            }
        }

        public static string PersonalInfoLastNameLabel {
            get {
                return ResourceManager.GetString("PersonalInfoLastNameLabel", resourceCulture);
            }
        }

        public static string PersonalInfoMobileLabel {
            get {
                return ResourceManager.GetString("PersonalInfoMobileLabel", resourceCulture);
            }
        }

        public static string PersonalInfoNeedsCardMessage {
            get {
                return ResourceManager.GetString("PersonalInfoNeedsCardMessage", resourceCulture);
            }
        }

        public static string PersonalInfoNotifyNearbyOffersOptIn {
            get {
                return ResourceManager.GetString("PersonalInfoNotifyNearbyOffersOptIn", resourceCulture);
            }
        }

        public static string PersonalInfoPersonalInfoLabel {
            get {
                return ResourceManager.GetString("PersonalInfoPersonalInfoLabel", resourceCulture);
            }
        }

        public static string PersonalInfoPhoneNumberCheckboxLabel {
            get {
                return ResourceManager.GetString("PersonalInfoPhoneNumberCheckboxLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Separate from PersonalInfoPhoneNumberCheckboxLabel above; similar prefixes do not share
        /// or inherit entries.
        /// </summary>
        public static string PersonalInfoPhoneNumberLabel {
            get {
                return ResourceManager.GetString("PersonalInfoPhoneNumberLabel", resourceCulture);
            }
        }

        public static string PersonalInfoPhoneValidationError {
            get {
                return ResourceManager.GetString("PersonalInfoPhoneValidationError", resourceCulture);
            }
        }

        public static string PersonalInfoPinLabel {
            get {
                return ResourceManager.GetString("PersonalInfoPinLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Read independently of PersonalInfoPinLabel; either key can be translated for a culture
        /// without affecting the other.
        /// </summary>
        public static string PersonalInfoReenterPinLabel {
            get {
                return ResourceManager.GetString("PersonalInfoReenterPinLabel", resourceCulture);
            }
        }

        public static string PersonalInfoTobaccoOptIn {
            get {
                return ResourceManager.GetString("PersonalInfoTobaccoOptIn", resourceCulture);
            }
        }

        public static string ProfilePageTitle {
            get {
                return ResourceManager.GetString("ProfilePageTitle", resourceCulture);
            }
        }

        public static string PromoCodeMenuItem {
            get {
                return ResourceManager.GetString("PromoCodeMenuItem", resourceCulture);
            }
        }

        /// <summary>
        /// Key casing matters here too: the entry must be named "QRCodeScannerPageTitle" with the
        /// same capitals to be found.
        /// </summary>
        public static string QRCodeScannerPageTitle {
            get {
                return ResourceManager.GetString("QRCodeScannerPageTitle", resourceCulture);
            }
        }

        public static string RestrictedOffersResubmitButtonText {
            get {
                return ResourceManager.GetString("RestrictedOffersResubmitButtonText", resourceCulture);
            }
        }

        public static string RestrictedOffersTitle {
            get {
                return ResourceManager.GetString("RestrictedOffersTitle", resourceCulture);
            }
        }

        public static string SettingsContactUsToChangeInfo {
            get {
                return ResourceManager.GetString("SettingsContactUsToChangeInfo", resourceCulture);
            }
        }

        /// <summary>
        /// Its name extends SettingsContactUsToChangeInfo, yet GetString matches whole keys only,
        /// so this never returns the shorter key's text.
        /// </summary>
        public static string SettingsContactUsToChangeInfoNumber {
            get {
                return ResourceManager.GetString("SettingsContactUsToChangeInfoNumber", resourceCulture);
            }
        }

        public static string SettingsSubmitButton {
            get {
                return ResourceManager.GetString("SettingsSubmitButton", resourceCulture);
            }
        }

        /// <summary>
        /// Uses resourceCulture as it stands at call time, so a Culture assignment made just before
        /// the read on the same thread applies to it.
        /// </summary>
        public static string SpecialCharacterValidationError {
            get {
                return ResourceManager.GetString("SpecialCharacterValidationError", resourceCulture);
            }
        }

        public static string SpecialOffersFindLocations {
            get {
                return ResourceManager.GetString("SpecialOffersFindLocations", resourceCulture);
            }
        }

        public static string SpecialOffersNearbyStores {
            get {
                return ResourceManager.GetString("SpecialOffersNearbyStores", resourceCulture);
            }
        }

        /// <summary>
        /// Label and title keys for the same picker are separate; a title absent from every
        /// resource set returns null even when the label is found.
        /// </summary>
        public static string SpecialOffersPickerLabel {
            get {
                return ResourceManager.GetString("SpecialOffersPickerLabel", resourceCulture);
            }
        }

        public static string SpecialOffersPickerTitle {
            get {
                return ResourceManager.GetString("SpecialOffersPickerTitle", resourceCulture);
            }
        }

        public static string SpecialOffersTobaccoProvider {
            get {
                return ResourceManager.GetString("SpecialOffersTobaccoProvider", resourceCulture);
            }
        }

        public static string SpecialOffersTobaccoSubtitle {
            get {
                return ResourceManager.GetString("SpecialOffersTobaccoSubtitle", resourceCulture);
            }
        }

        public static string SpecialOffersTobaccoTitle {
            get {
                return ResourceManager.GetString("SpecialOffersTobaccoTitle", resourceCulture);
            }
        }

        public static string SubmittingAgeVerification {
            get {
                return ResourceManager.GetString("SubmittingAgeVerification", resourceCulture);
            }
        }

        public static string TermsTabTitle {
            get {
                return ResourceManager.GetString("TermsTabTitle", resourceCulture);
            }
        }

        /// <summary>
        /// Distinct from NoTransactionsTitle further down; the shared word does not link their
        /// entries.
        /// </summary>
        public static string TransactionHistoryTitle {
            get {
                return ResourceManager.GetString("TransactionHistoryTitle", resourceCulture);
            }
        }

        public static string TransactionRowAddressLabel {
            get {
                return ResourceManager.GetString("TransactionRowAddressLabel", resourceCulture);
            }
        }

        /// <summary>
        /// Only the label comes from resources; Transaction.Date formats the value itself with a
        /// fixed MM/dd/yyyy pattern, unaffected by this class's Culture.
        /// </summary>
        public static string TransactionRowDateLabel {
            get {
                return ResourceManager.GetString("TransactionRowDateLabel", resourceCulture);
            }
        }

        public static string TransactionRowPhoneNumberLabel {
            get {
                return ResourceManager.GetString("TransactionRowPhoneNumberLabel", resourceCulture);
            }
        }

        public static string TransactionRowTimeLabel {
            get {
                return ResourceManager.GetString("TransactionRowTimeLabel", resourceCulture);
            }
        }

        /// <summary>
        /// A culture-specific entry wins over the neutral one only when the satellite assembly for
        /// that culture is present at run time.
        /// </summary>
        public static string VerifyPhoneOnUpdateMessage {
            get {
                return ResourceManager.GetString("VerifyPhoneOnUpdateMessage", resourceCulture);
            }
        }

        public static string VerifyPhoneSmsCofirmation {
            get {
                return ResourceManager.GetString("VerifyPhoneSmsCofirmation", resourceCulture);
            }
        }

        public static string VerifyPhoneTitle {
            get {
                return ResourceManager.GetString("VerifyPhoneTitle", resourceCulture);
            }
        }
    

        /// <summary>
        /// The properties from here on break the alphabetical order above; position in the class
        /// has no effect, since lookup goes by key alone.
        /// </summary>
        public static string ProfileUpdatedMessage {
            get {
                return ResourceManager.GetString("ProfileUpdatedMessage", resourceCulture);
            }
        }

        public static string DeleteAccountConfirmMessage {
            get {
                return ResourceManager.GetString("DeleteAccountConfirmMessage", resourceCulture);
            }
        }

        /// <summary>
        /// Paired in name with NoTransactionsText below, but each key is resolved on its own, so a
        /// culture may supply one and fall back for the other.
        /// </summary>
        public static string NoTransactionsTitle {
            get {
                return ResourceManager.GetString("NoTransactionsTitle", resourceCulture);
            }
        }

        public static string NoTransactionsText {
            get {
                return ResourceManager.GetString("NoTransactionsText", resourceCulture);
            }
        }

        /// <summary>
        /// Shares the PasswordPopup prefix with PasswordPopupPasswordLabel, yet the two are
        /// unrelated entries that resolve separately.
        /// </summary>
        public static string PasswordPopupWrongPin {
            get {
                return ResourceManager.GetString("PasswordPopupWrongPin", resourceCulture);
            }
        }

        /// <summary>
        /// First of four numbered keys, TutorialText1 through TutorialText4; a fifth text would
        /// need both its own resource entry and its own property.
        /// </summary>
        public static string TutorialText1 {
            get {
                return ResourceManager.GetString("TutorialText1", resourceCulture);
            }
        }

        public static string TutorialText2 {
            get {
                return ResourceManager.GetString("TutorialText2", resourceCulture);
            }
        }

        public static string TutorialText3 {
            get {
                return ResourceManager.GetString("TutorialText3", resourceCulture);
            }
        }

        /// <summary>
        /// Like every property, this reads Culture at call time and returns null when no resource
        /// set in the fallback chain holds the key.
        /// </summary>
        public static string TutorialText4 {
            get {
                return ResourceManager.GetString("TutorialText4", resourceCulture);
            }
        }
    }
}
