/*
 * Registers the Android implementations of the shared service interfaces with the Prism container,
 * and supplies a launcher activity that only forwards to MainActivity. Each registration is a
 * singleton, so every resolve of an interface returns the same instance.
 */
using Android.App;
using Android.Content;
using AndroidX.AppCompat.App;
using Talsafen.Droid.Services;
using Talsafen.Services;
using Prism;
using Prism.Ioc;

namespace Talsafen.Droid
{
    public class AndroidInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IApiConfigurationService, ApiConfigurationService>();
            containerRegistry.RegisterSingleton<IBaseUrlService, BaseUrlService>();
            containerRegistry.RegisterSingleton<IKeyboardNotificationProvider, KeyboardNotificationProvider>();
            containerRegistry.RegisterSingleton<IAnalyticsService, FirebaseAnalyticsService>();
            containerRegistry.RegisterSingleton<IKioskService, KioskService>();
            containerRegistry.RegisterSingleton<IWalletService, WalletService>();
            containerRegistry.RegisterSingleton<IPlatformService, PlatformService>();
            containerRegistry.RegisterSingleton<IBackgroundLocationManager, LocationManager>();
        }
    }

    /// <summary>
    /// Marked as the launcher and given the splash theme, so the theme is what the user sees while
    /// the app starts up.
    /// </summary>
    [Activity(MainLauncher = true, Theme = "@style/SplashTheme")]
    public class SplashScreenActivity : AppCompatActivity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            StartActivity(new Intent(this, typeof(MainActivity)));
            // Finishing the splash activity removes it from the back stack, so pressing Back in
            // MainActivity does not return to it.
            Finish();
        }
    }
}
