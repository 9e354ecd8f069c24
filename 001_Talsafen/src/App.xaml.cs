/*
 * Starts the Prism app on the DryIoc container. It registers every page, its view model and all
 * services, then picks the first screen from a launch setting or the login state. Two values in
 * the persisted Properties dictionary carry state across runs: "LastStartedVersion" decides when
 * the "tutorialShown" preference is reset, and "lastOnSleepTime" lets OnResume measure how long
 * the app was in the background. OnSleep clears deep-link state and flushes offer tracking.
 * OnResume ends the offer tracking session after five or more minutes away.
 */
using System;
using Acr.UserDialogs;
using Plugin.Geofence;
using Talsafen.Api;
using Talsafen.Configuration;
using Talsafen.Exceptions;
using Talsafen.Extensions;
using Talsafen.Helpers;
using Talsafen.Resx;
using Talsafen.Services;
using Talsafen.ViewModels;
using Talsafen.Views;
using Prism.DryIoc;
using Prism.Ioc;
using Xamarin.Essentials;
using Xamarin.Essentials.Implementation;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace Talsafen
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Chains to the other constructor with no platform initializer, so no platform-specific
        /// types are added to the container.
        /// </summary>
        public App() : this(null)
        {
        }

        /// <summary>
        /// The initializer lets each platform project add its own registrations before the shared
        /// ones are used.
        /// </summary>
        public App(IPlatformInitializer initializer) : base(initializer)
        {
        }

        /// <summary>
        /// Container resolution here depends on the registrations made in RegisterTypes. The
        /// Android input mode and the version check run only after the first navigation has been
        /// awaited.
        /// </summary>
        protected override async void OnInitialized()
        {
            InitializeComponent();
            var api = Container.Resolve<IKickbackApi>();
            // Example: if the setting converts to false and IsLoggedIn is false, the app opens
            // "navigation/landing". Otherwise it opens "/splash", whose leading slash makes it an
            // absolute Prism URI that replaces the whole navigation stack.
            await NavigationService.NavigateAsync(Settings.LaunchDirectlyToHome.ToBoolean() || api.IsLoggedIn ? "/splash" : "navigation/landing");
            // Resize shrinks the Android window when the soft keyboard opens, so content below the
            // inputs is not hidden behind it.
            this.On<Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);

            // Check app version change
            if (Properties.TryGetValue("LastStartedVersion", out var lastVersion))
            {
                // Properties stores values as objects, so both sides are compared as strings.
                // Example: stored "1.2" and running "1.3" resets the tutorial flag and records
                // "1.3". Equal strings change nothing.
                if (lastVersion.ToString() != AppInfo.Version.ToString())
                {
                    Preferences.Set("tutorialShown", false);
                    Properties["LastStartedVersion"] = AppInfo.Version.ToString();
                }
            }
            else
            {
                // On the first launch the key is missing, so the version is recorded and the
                // tutorial is marked unseen, the same result as an upgrade.
                Properties.Add("LastStartedVersion", AppInfo.Version.ToString());
                Preferences.Set("tutorialShown", false);
            }
        }

        /// <summary>
        /// Each call ties a page type, and usually its view model, to the navigation key that the
        /// URIs use. WebViewModel backs both WebPage and WebPopupPage.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Registered without a view model, so a URI segment can wrap the pages after it in a
            // navigation stack.
            containerRegistry.RegisterForNavigation<NavigationPage>(NavigationId.NAVIGATION);
            containerRegistry.RegisterForNavigation<MainPage, MainViewModel>(NavigationId.MAIN);
            containerRegistry.RegisterForNavigation<DashboardPage, DashboardViewModel>(NavigationId.DASHBOARD);
            containerRegistry.RegisterForNavigation<LandingPage, LandingViewModel>(NavigationId.LANDING);
            containerRegistry.RegisterForNavigation<LoginPage, LoginViewModel>(NavigationId.LOGIN);
            containerRegistry.RegisterForNavigation<EnrollmentPage, EnrollmentViewModel>(NavigationId.ENROLLMENT);
            containerRegistry.RegisterForNavigation<SplashPage, SplashViewModel>(NavigationId.SPLASH_PAGE);
            containerRegistry.RegisterForNavigation<WebPage, WebViewModel>(NavigationId.WEB);
            containerRegistry.RegisterForNavigation<WebPopupPage, WebViewModel>(NavigationId.WEB_POPUP);
            containerRegistry.RegisterForNavigation<LightInfoPopupPage, LightInfoPopUpViewModel>(NavigationId.LIGHT_POPUP);
            containerRegistry.RegisterForNavigation<PopupKbPage, PopupViewModel>(NavigationId.POPUP);
            containerRegistry.RegisterForNavigation<PromoCodePopupPage, PromoCodePopupViewModel>(NavigationId.PROMO_CODE_POPUP);
            containerRegistry.RegisterForNavigation<LocationsPage, LocationsViewModel>(NavigationId.LOCATIONS);
            containerRegistry.RegisterForNavigation<ProfilePage, ProfileViewModel>(NavigationId.PROFILE);
            containerRegistry.RegisterForNavigation<TransactionHistoryPage, TransactionHistoryViewModel>(NavigationId.TRANSACTION_HISTORY);
            containerRegistry.RegisterForNavigation<DeliveryPage, DeliveryViewModel>(NavigationId.DELIVERY);
            containerRegistry.RegisterForNavigation<PaymentPage, PaymentViewModel>(NavigationId.PAYMENT);
            containerRegistry.RegisterForNavigation<OffersPage, OffersViewModel>(NavigationId.OFFERS);
            containerRegistry.RegisterForNavigation<CatalogOffersPage, CatalogOffersViewModel>(NavigationId.CATALOG_OFFERS_PAGE);
            containerRegistry.RegisterForNavigation<HomePage, HomeViewModel>(NavigationId.HOME);
            containerRegistry.RegisterForNavigation<OfferDetailsPage, OfferDetailsViewModel>(NavigationId.OFFER_DETAILS);
            containerRegistry.RegisterForNavigation<ClubDetailsPage, ClubDetailsViewModel>(NavigationId.CLUB_DETAILS);
            containerRegistry.RegisterForNavigation<QRCodeScannerPage, QRCodeScannerViewModel>(NavigationId.QR_CODE);
            containerRegistry.RegisterForNavigation<WalletPopupPage, WalletViewModel>(NavigationId.WALLET);
            containerRegistry.RegisterForNavigation<BarcodePage, BarcodeViewModel>(NavigationId.BARCODE);
            containerRegistry.RegisterForNavigation<TutorialPopupPage, TutorialPopupViewModel>(NavigationId.TUTORIAL_POPUP);
            containerRegistry.RegisterForNavigation<AboutPage, AboutViewModel>(NavigationId.ABOUT);

            // Device and plug-in services the view models take in their constructors.
            containerRegistry.RegisterInstance<IUserDialogs>(UserDialogs.Instance);
            // RegisterInstance hands out the plug-in's existing static instance instead of letting
            // the container build a new one.
            containerRegistry.RegisterInstance<IGeofence>(CrossGeofence.Current);
            containerRegistry.RegisterSingleton<IPreferences, PreferencesImplementation>();
            containerRegistry.RegisterSingleton<ISecureStorage, SecureStorageImplementation>();
            containerRegistry.RegisterSingleton<IPermissions, PermissionsImplementation>();
            containerRegistry.RegisterSingleton<IGeolocation, GeolocationImplementation>();
            containerRegistry.RegisterSingleton<IGeocoding, GeocodingImplementation>();

            // The app's own services hold state, so one instance serves every page.
            containerRegistry.RegisterSingleton<INetworkManager, NetworkManager>();
            containerRegistry.RegisterSingleton<IRestRpc, RestRpc>();
            // This is the same instance that OnInitialized asks for IsLoggedIn.
            containerRegistry.RegisterSingleton<IKickbackApi, KickbackApi>();
            containerRegistry.RegisterSingleton<IWalletApi, WalletApi>();
            containerRegistry.RegisterSingleton<IBybeApi, BybeApi>();
            containerRegistry.RegisterSingleton<IAgeVerificationApi, AgeCheckerApi>();
            containerRegistry.RegisterSingleton<ICrashLog, CrashLog>();
            containerRegistry.RegisterSingleton<IUserService, UserService>();
            containerRegistry.RegisterSingleton<IOffersService, OffersService>();
            containerRegistry.RegisterSingleton<ILocationService, LocationService>();
            containerRegistry.RegisterSingleton<IGeofencingService, GeofencingService>();
            containerRegistry.RegisterSingleton<IPromoService, PromoService>();
            containerRegistry.RegisterSingleton<IProgramPropertiesService, ProgramPropertiesService>();
            containerRegistry.RegisterSingleton<IDeepLinkService, DeepLinkService>();
            containerRegistry.RegisterSingleton<IClubsService, ClubsService>();
        }

        /// <summary>
        /// Ends the offer tracking session when the app has been in the background for at least
        /// five minutes. Example: sleep at 10:00 and resume at 10:04 keeps the session, while
        /// resuming at 10:05 clears it.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            // The type pattern skips the check when no sleep time has been stored yet or when the
            // stored value is not a DateTime.
            if (Properties.TryGetValue("lastOnSleepTime", out var lastOnSleepTimeObject) && lastOnSleepTimeObject is DateTime lastOnSleepTime)
            {
                if (DateTime.Now - lastOnSleepTime >= TimeSpan.FromMinutes(5))
                {
                    // The `is` pattern skips clearing when the resolved object is not an
                    // IOffersService.
                    if (Container.Resolve(typeof(IOffersService)) is IOffersService offersService)
                    {
                        offersService.ClearTrackingSession();
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the app goes to the background and records the time that OnResume compares
        /// against.
        /// </summary>
        protected override void OnSleep()
        {
            // All five deep-link fields are nulled, so no link, club, offer or promo code set
            // before sleeping is still there after resume.
            var deeplinkService = Container.Resolve(typeof(IDeepLinkService)) as IDeepLinkService;
            deeplinkService.ClubId = null;
            deeplinkService.DeepLink = null;
            deeplinkService.DeepLinkUri = null;
            deeplinkService.OfferId = null;
            deeplinkService.PromoCode = null;

            if (Container.Resolve(typeof(IOffersService)) is IOffersService offersService)
            {
                // Sends pending offer tracking before the app is backgrounded, instead of waiting.
                offersService.TrackAllOffersNow();
            }

            // The timestamp is written on every sleep, so OnResume always measures from the most
            // recent one.
            if (Properties.ContainsKey("lastOnSleepTime"))
            {
                Properties["lastOnSleepTime"] = DateTime.Now;
            }
            else
            {
                Properties.Add("lastOnSleepTime", DateTime.Now);
            }

            base.OnSleep();
        }
    }
}
