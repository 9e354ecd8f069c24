/*
 * Gives typed static access to the strings in the Settings resource table. Each property reads one
 * key through a shared ResourceManager, using the culture held in Culture. Values come back
 * exactly as stored, as strings, or null when a key is absent. Any parsing into numbers, flags or
 * lists is left to callers, as ImagesExtension does for BackgroundsDefaultingToCommon.
 */
namespace Talsafen.Resx {
    /// <summary>
    /// DebuggerNonUserCode makes the debugger step over these members.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Settings {
        /// <summary>
        /// Null until ResourceManager is first read. After that it holds the one instance that
        /// every property uses.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        /// <summary>
        /// Null by default, so lookups use the thread's current UI culture until Culture is
        /// assigned.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// Every member is static, so no instance is needed. Being internal, the constructor cannot
        /// be called from other assemblies.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Settings() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Created on the first read and reused afterwards.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resource in this assembly, or
                    // GetString throws MissingManifestResourceException. DoublesExtension opens
                    // the same table with its own manager, so it shares neither this instance nor
                    // Culture.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Talsafen.Resx.Settings", typeof(Settings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            // Static, so a new value applies to every later read. Values that callers have already
            // read and kept, such as ImagesExtension's split list, are not refreshed.
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Each property passes its own name as the key. Renaming an entry in the table without
        /// renaming the property makes that property return null.
        /// </summary>
        public static string AgeCheckerApiBase {
            get {
                return ResourceManager.GetString("AgeCheckerApiBase", resourceCulture);
            }
        }

        public static string AgeVerificationKey {
            get {
                return ResourceManager.GetString("AgeVerificationKey", resourceCulture);
            }
        }

        /// <summary>
        /// Returned as text, not as a bool. What counts as true is decided by whoever reads it.
        /// </summary>
        public static string AgeVerificationRequireMobile {
            get {
                return ResourceManager.GetString("AgeVerificationRequireMobile", resourceCulture);
            }
        }

        public static string AgeVerificationSecret {
            get {
                return ResourceManager.GetString("AgeVerificationSecret", resourceCulture);
            }
        }

        /// <summary>
        /// Also raw text. A missing entry gives null, which callers have to handle separately from
        /// any false-like value.
        /// </summary>
        public static string AllowCanada {
            get {
                return ResourceManager.GetString("AllowCanada", resourceCulture);
            }
        }

        public static string AllowCardNumberForEnrollment {
            get {
                return ResourceManager.GetString("AllowCardNumberForEnrollment", resourceCulture);
            }
        }

        public static string TalrizoClientId {
            get {
                return ResourceManager.GetString("TalrizoClientId", resourceCulture);
            }
        }

        public static string TalrizoClientSecret {
            get {
                return ResourceManager.GetString("TalrizoClientSecret", resourceCulture);
            }
        }

        public static string TalrizoOAuthKey {
            get {
                return ResourceManager.GetString("TalrizoOAuthKey", resourceCulture);
            }
        }

        public static string TalrizoODAKey {
            get {
                return ResourceManager.GetString("TalrizoODAKey", resourceCulture);
            }
        }

        public static string ApiBase {
            get {
                return ResourceManager.GetString("ApiBase", resourceCulture);
            }
        }

        public static string AppleWalletEndpoint {
            get {
                return ResourceManager.GetString("AppleWalletEndpoint", resourceCulture);
            }
        }

        /// <summary>
        /// ImagesExtension splits this on commas, drops empty entries and keeps the result after
        /// its first read. Later changes to Culture therefore do not reach that list.
        /// </summary>
        public static string BackgroundsDefaultingToCommon {
            get {
                return ResourceManager.GetString("BackgroundsDefaultingToCommon", resourceCulture);
            }
        }

        public static string BybeApiBase {
            get {
                return ResourceManager.GetString("BybeApiBase", resourceCulture);
            }
        }

        public static string BybePassword {
            get {
                return ResourceManager.GetString("BybePassword", resourceCulture);
            }
        }

        public static string BybeUserName {
            get {
                return ResourceManager.GetString("BybeUserName", resourceCulture);
            }
        }

        /// <summary>
        /// Given back as one string. Nothing here splits it or checks that it holds numbers.
        /// </summary>
        public static string CardLengths {
            get {
                return ResourceManager.GetString("CardLengths", resourceCulture);
            }
        }

        public static string ClubDetailsShowLocationName {
            get {
                return ResourceManager.GetString("ClubDetailsShowLocationName", resourceCulture);
            }
        }

        public static string ClubsOffersLayout {
            get {
                return ResourceManager.GetString("ClubsOffersLayout", resourceCulture);
            }
        }

        public static string CompanyId {
            get {
                return ResourceManager.GetString("CompanyId", resourceCulture);
            }
        }

        /// <summary>
        /// The numbered destination URLs are separate keys. Each is looked up on its own and can be
        /// null independently of the others.
        /// </summary>
        public static string CustomDestination1Url {
            get {
                return ResourceManager.GetString("CustomDestination1Url", resourceCulture);
            }
        }

        public static string CustomDestination2Url {
            get {
                return ResourceManager.GetString("CustomDestination2Url", resourceCulture);
            }
        }

        public static string CustomDestination3Url {
            get {
                return ResourceManager.GetString("CustomDestination3Url", resourceCulture);
            }
        }

        public static string DefaultFontName {
            get {
                return ResourceManager.GetString("DefaultFontName", resourceCulture);
            }
        }

        public static string DefaultLocationBox {
            get {
                return ResourceManager.GetString("DefaultLocationBox", resourceCulture);
            }
        }

        /// <summary>
        /// DeliveryUrl and DeliveryUrl2 are independent entries. Nothing here picks between them or
        /// falls back from one to the other.
        /// </summary>
        public static string DeliveryUrl {
            get {
                return ResourceManager.GetString("DeliveryUrl", resourceCulture);
            }
        }

        public static string DeliveryUrl2 {
            get {
                return ResourceManager.GetString("DeliveryUrl2", resourceCulture);
            }
        }

        public static string EnableAlcoholOptIn {
            get {
                return ResourceManager.GetString("EnableAlcoholOptIn", resourceCulture);
            }
        }

        public static string EnableTobaccoOptIn {
            get {
                return ResourceManager.GetString("EnableTobaccoOptIn", resourceCulture);
            }
        }

        public static string EnrollmentShowActivationCodeEntry {
            get {
                return ResourceManager.GetString("EnrollmentShowActivationCodeEntry", resourceCulture);
            }
        }

        public static string ExternalAboutUrl {
            get {
                return ResourceManager.GetString("ExternalAboutUrl", resourceCulture);
            }
        }

        public static string ExternalContactUrl {
            get {
                return ResourceManager.GetString("ExternalContactUrl", resourceCulture);
            }
        }

        public static string ExternalPaymentUrl {
            get {
                return ResourceManager.GetString("ExternalPaymentUrl", resourceCulture);
            }
        }

        public static string ExternalTermsUrl {
            get {
                return ResourceManager.GetString("ExternalTermsUrl", resourceCulture);
            }
        }

        public static string GoogleWalletEndpoint {
            get {
                return ResourceManager.GetString("GoogleWalletEndpoint", resourceCulture);
            }
        }

        /// <summary>
        /// The whole menu definition arrives as a single string. Any separator inside it is
        /// interpreted by the caller, not here.
        /// </summary>
        public static string HamburgerMenuItems {
            get {
                return ResourceManager.GetString("HamburgerMenuItems", resourceCulture);
            }
        }

        public static string HasMultipleDeliveryOptions {
            get {
                return ResourceManager.GetString("HasMultipleDeliveryOptions", resourceCulture);
            }
        }

        public static string HomePointsLayout {
            get {
                return ResourceManager.GetString("HomePointsLayout", resourceCulture);
            }
        }

        /// <summary>
        /// Platform-specific entries come in Android, iOS and Kiosk variants. Unlike the markup
        /// extensions, nothing here checks Device.RuntimePlatform, so callers choose which one to
        /// read.
        /// </summary>
        public static string KickbackApiNameAndroid {
            get {
                return ResourceManager.GetString("KickbackApiNameAndroid", resourceCulture);
            }
        }

        public static string KickbackApiNameIos {
            get {
                return ResourceManager.GetString("KickbackApiNameIos", resourceCulture);
            }
        }

        public static string KickbackApiNameKiosk {
            get {
                return ResourceManager.GetString("KickbackApiNameKiosk", resourceCulture);
            }
        }

        public static string KickbackApiPasswordAndroid {
            get {
                return ResourceManager.GetString("KickbackApiPasswordAndroid", resourceCulture);
            }
        }

        public static string KickbackApiPasswordIos {
            get {
                return ResourceManager.GetString("KickbackApiPasswordIos", resourceCulture);
            }
        }

        public static string KickbackApiPasswordKiosk {
            get {
                return ResourceManager.GetString("KickbackApiPasswordKiosk", resourceCulture);
            }
        }

        public static string KochavaAndroidGuid {
            get {
                return ResourceManager.GetString("KochavaAndroidGuid", resourceCulture);
            }
        }

        public static string KochavaiOSGuid {
            get {
                return ResourceManager.GetString("KochavaiOSGuid", resourceCulture);
            }
        }

        public static string LaunchDirectlyToHome {
            get {
                return ResourceManager.GetString("LaunchDirectlyToHome", resourceCulture);
            }
        }

        public static string LightLogInFieldForID {
            get {
                return ResourceManager.GetString("LightLogInFieldForID", resourceCulture);
            }
        }

        public static string LightLogInFieldForName {
            get {
                return ResourceManager.GetString("LightLogInFieldForName", resourceCulture);
            }
        }

        public static string PassGeneratorBaseUrl {
            get {
                return ResourceManager.GetString("PassGeneratorBaseUrl", resourceCulture);
            }
        }

        /// <summary>
        /// Test and production payment URLs are both exposed. Choosing between them is up to the
        /// caller.
        /// </summary>
        public static string ProdPaymentUrl {
            get {
                return ResourceManager.GetString("ProdPaymentUrl", resourceCulture);
            }
        }

        public static string ProfileRequiresPassword {
            get {
                return ResourceManager.GetString("ProfileRequiresPassword", resourceCulture);
            }
        }

        public static string ProgramDisplayName {
            get {
                return ResourceManager.GetString("ProgramDisplayName", resourceCulture);
            }
        }

        public static string ProgramName {
            get {
                return ResourceManager.GetString("ProgramName", resourceCulture);
            }
        }

        public static string ReplaceCardNumberWithMessage {
            get {
                return ResourceManager.GetString("ReplaceCardNumberWithMessage", resourceCulture);
            }
        }

        public static string ShowRestrictedOffersTutorial {
            get {
                return ResourceManager.GetString("ShowRestrictedOffersTutorial", resourceCulture);
            }
        }

        /// <summary>
        /// Like HamburgerMenuItems, the tab list is one string whose layout is interpreted by the
        /// caller.
        /// </summary>
        public static string TabBarTabs {
            get {
                return ResourceManager.GetString("TabBarTabs", resourceCulture);
            }
        }

        public static string TestPaymentUrl {
            get {
                return ResourceManager.GetString("TestPaymentUrl", resourceCulture);
            }
        }

        public static string UseEmployeeBarcodeBackground {
            get {
                return ResourceManager.GetString("UseEmployeeBarcodeBackground", resourceCulture);
            }
        }

        public static string UseLightEnrollment {
            get {
                return ResourceManager.GetString("UseLightEnrollment", resourceCulture);
            }
        }

        public static string UseStrictPasswordRequirements {
            get {
                return ResourceManager.GetString("UseStrictPasswordRequirements", resourceCulture);
            }
        }

        /// <summary>
        /// A day count stored as text. Unlike DoublesExtension, nothing here parses it, so callers
        /// must handle null and non-numeric values themselves.
        /// </summary>
        public static string VerifyPhoneReminderDays {
            get {
                return ResourceManager.GetString("VerifyPhoneReminderDays", resourceCulture);
            }
        }

        /// <summary>
        /// Like every getter, this calls GetString on each read. The ResourceManager caches the
        /// loaded resource set, so repeated reads do not reload the table.
        /// </summary>
        public static string WalletEnabled {
            get {
                return ResourceManager.GetString("WalletEnabled", resourceCulture);
            }
        }
    }
}
