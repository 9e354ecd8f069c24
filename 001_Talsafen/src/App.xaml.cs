using System;
using Talsafen.Api;
using Talsafen.Extensions;
using Talsafen.Resx;
using Talsafen.Services;
using Prism.DryIoc;
using Prism.Ioc;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Settings = Talsafen.Resx.Settings;

namespace Talsafen
{
    public partial class App : PrismApplication
    {
        public App() : this(null)
        {
        }

        public App(IPlatformInitializer initializer) : base(initializer)
        {
        }

        protected override async void OnInitialized()
        {
            InitializeComponent();
            var api = Container.Resolve<IKickbackApi>();
            // Either flag skips sign-in: a logged-in user or the launch setting goes to the splash
            // route, otherwise landing.
            await NavigationService.NavigateAsync(Settings.LaunchDirectlyToHome.ToBoolean() || api.IsLoggedIn ? "/splash" : "navigation/landing");
            this.On<Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);

            // Check app version change
            if (Properties.TryGetValue("LastStartedVersion", out var lastVersion))
            {
                // Any change of version string, including a downgrade, resets the tutorial flag.
                if (lastVersion.ToString() != AppInfo.Version.ToString())
                {
                    Preferences.Set("tutorialShown", false);
                    Properties["LastStartedVersion"] = AppInfo.Version.ToString();
                }
            }
            else
            {
                // On the very first run there is no stored version, so the tutorial is also marked
                // unseen.
                Properties.Add("LastStartedVersion", AppInfo.Version.ToString());
                Preferences.Set("tutorialShown", false);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Only a stored DateTime counts; on the first resume, before any sleep, no key exists
            // and the session is kept.
            if (Properties.TryGetValue("lastOnSleepTime", out var lastOnSleepTimeObject) && lastOnSleepTimeObject is DateTime lastOnSleepTime)
            {
                // Local clock difference, so a sleep of 4 minutes 59 seconds keeps the session and
                // exactly 5 minutes clears it.
                if (DateTime.Now - lastOnSleepTime >= TimeSpan.FromMinutes(5))
                {
                    if (Container.Resolve(typeof(IOffersService)) is IOffersService offerService)
                    {
                        offerService.ClearTrackingSession();
                    }
                }
            }
        }

        protected override void OnSleep()
        {
            // Pending deep link fields are cleared so a stale link is not acted on after the app
            // comes back.
            var deeplinkService = Container.Resolve(typeof(IDeepLinkService)) as IDeepLinkService;
            deeplinkService.ClubId = null;
            deeplinkService.DeepLink = null;
            deeplinkService.DeepLinkUri = null;
            deeplinkService.OfferId = null;
            deeplinkService.PromoCode = null;

            if (Container.Resolve(typeof(IOffersService)) is IOffersService offersService)
            {
                offersService.TrackAllOffersNow();
            }

            // The sleep time written here is what OnResume compares against.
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
