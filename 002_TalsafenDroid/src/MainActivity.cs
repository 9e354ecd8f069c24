/*
 * Hosts the Xamarin.Forms app on Android. OnCreate initialises the platform libraries, builds the
 * Prism App and resolves services from its container, copies launch intent extras into the deep
 * link service, and only then loads the app. Back presses go through the current page's view model
 * navigation instead of straight to Android. The Resources override pins font scale to 1. The
 * static StartService and StopService control the geofence service through the application
 * context.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.OS;
using Android.Runtime;
using Firebase;
using FFImageLoading.Forms.Platform;
using Forms9Patch.Droid;
using Java.Lang;
using Talsafen.Exceptions;
using Talsafen.Services;
using Talsafen.ViewModels;
using Talsafen.Views;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.CurrentActivity;
using Plugin.InputKit.Platforms.Droid;
using Plugin.Permissions;
using Rg.Plugins.Popup;
using Prism;
using Prism.Ioc;
using Prism.Services;
using ZXing.Net.Mobile.Android;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppLinks;
using System.Web;
using System;
using Acr.UserDialogs;
using System.Threading.Tasks;
using System.Diagnostics;

namespace Talsafen.Droid
{
    /// <summary>
    /// Portrait only. Listing Keyboard and Orientation in ConfigurationChanges delivers those
    /// changes to the running activity instead of recreating it, so OnCreate and its startup work
    /// do not rerun for them.
    /// </summary>
    [Activity( Theme = "@style/MyTheme", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.Orientation )]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Id of the channel created in CreateNotificationChannel; on Android 8 and later,
        /// notifications posted with this id land in that channel.
        /// </summary>
        internal static readonly string CHANNEL_ID = "default_notification_channel";
        internal static readonly int NOTIFICATION_ID = 100;
        /// <summary>
        /// Set in OnCreate and used by OnBackPressed to run navigation on the main thread, so
        /// OnBackPressed relies on OnCreate having run first.
        /// </summary>
        private IDeviceService _deviceService;

        protected override void OnCreate( Bundle savedInstanceState )
        {
            base.OnCreate( savedInstanceState );
            // Essentials must be initialised before ArePlayServicesAvailable runs further down,
            // because that method reads Platform.CurrentActivity.
            Xamarin.Essentials.Platform.Init( this, savedInstanceState );
            // The flags only take effect when set before Forms.Init.
            Forms.SetFlags( "FastRenderers_Experimental", "CarouselView_Experimental", "IndicatorView_Experimental" );
            global::Xamarin.Forms.Forms.Init( this, savedInstanceState );

            Popup.Init( this );
            UserDialogs.Init( this );
            // The App is built here so that its Prism container can resolve services before
            // LoadApplication hands the App to Forms.
            var app = new App( new AndroidInitializer() );
            _deviceService = app.Container.Resolve<IDeviceService>();

            ICrashLog log = app.Container.Resolve<ICrashLog>();
            log.NotifyCrashLogsExist( true );
            // Both hooks are needed: unobserved task exceptions do not reach the AppDomain
            // handler.
            AppDomain.CurrentDomain.UnhandledException += log.CurrentDomainOnUnhandledException;
            TaskScheduler.UnobservedTaskException += log.TaskSchedulerOnUnobservedTaskException;

            global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;

            global::Xamarin.FormsMaps.Init( this, savedInstanceState );
            CrossCurrentActivity.Current.Init( this, savedInstanceState );
            global::ZXing.Net.Mobile.Forms.Android.Platform.Init();
            FirebaseApp.InitializeApp( this );
            AndroidAppLinks.Init( this );
            CachedImageRenderer.Init( true );
            Settings.Initialize( this );
            Config.Init( this, savedInstanceState );

            AppCenter.Start( "ios={ios-app-secret};" +
                             "android={android-app-secret};",
                          typeof( Analytics ), typeof( Crashes ) );

            var keyboardProvider = app.Container.Resolve( typeof( IKeyboardNotificationProvider ) ) as IKeyboardNotificationProvider;
            keyboardProvider.StartNotifying();

            // Any Play Services result other than Success skips channel creation, so such devices
            // get no FCM channel.
            if (ArePlayServicesAvailable())
                CreateNotificationChannel();

            Intent intent = this.Intent;
            // Extras arrive with the launch intent, for example from a tapped notification. Each
            // recognised key is copied into the deep link service independently, so several
            // navigation flags can be set by one intent.
            if( intent.Extras != null )
            {

                IDeepLinkService deepLinkService = app.Container.Resolve( typeof( IDeepLinkService ) ) as IDeepLinkService;
                if( intent.Extras.ContainsKey( "deeplink" ) )
                {
                    // The deeplink value must parse as an absolute URI, or the Uri constructor
                    // throws. Only its link query parameter is kept: a query of ?link=offers sets
                    // DeepLink to offers, and a missing parameter sets null.
                    var uri = new System.Uri( intent.Extras.GetString( "deeplink" ) );
                    var link = HttpUtility.ParseQueryString( uri.Query ).Get( "link" );
                    deepLinkService.DeepLink = link;
                }   
                
                
                if( intent.Extras.ContainsKey( "offer_id" ) )
                {
                    deepLinkService.OfferId = intent.Extras.GetString( "offer_id" );
                    deepLinkService.ShouldNavigateToOffer = true;
                }               

                if ( intent.Extras.ContainsKey( "club_id" ) )
                {
                    deepLinkService.ClubId = intent.Extras.GetString( "club_id" );
                    deepLinkService.ShouldNavigateToClub = true;
                }    
                
                if (intent.Extras.ContainsKey( "promo_code" ) )
                {
                    deepLinkService.PromoCode = intent.Extras.GetString( "promo_code" );
                    deepLinkService.ShouldNavigateToPromo = true;
                }
            }
            
            // Loading comes last so the deep link values set above are already in place when the
            // app starts.
            LoadApplication( app );
        }

        /// <summary>
        /// Each permission library tracks its own pending requests, so the result is forwarded to
        /// all three before the base activity sees it.
        /// </summary>
        public override void OnRequestPermissionsResult( int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults )
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult( requestCode, permissions, grantResults );
            PermissionsImplementation.Current.OnRequestPermissionsResult( requestCode, permissions, grantResults );

            PermissionsHandler.OnRequestPermissionsResult( requestCode, permissions, grantResults );

            base.OnRequestPermissionsResult( requestCode, permissions, grantResults );

        }

        public override void OnBackPressed()
        {
            // In the master-detail shell, the view model comes from the NavigationPage's current
            // page when Detail is one, otherwise from Detail itself. Without a ViewModelBase,
            // default Android back handling runs.
            if (Xamarin.Forms.Application.Current.MainPage is MasterDetailPage mp)
            {
                NavigationPage nd = (mp.Detail as NavigationPage);
                ViewModelBase tabViewModel = null;
                if (nd != null)
                    tabViewModel = nd?.CurrentPage?.BindingContext as ViewModelBase;
                else
                    tabViewModel = mp.Detail?.BindingContext as ViewModelBase;

                if (tabViewModel == null)
                    base.OnBackPressed();
                else
                {

                    // GoBackAsync is asynchronous, so the work is posted to the main thread and
                    // OnBackPressed returns before navigation completes.
                    _deviceService.BeginInvokeOnMainThread(async () =>
                    {
                        var result = await tabViewModel.NavigationService.GoBackAsync();

                        //if it didnt work, we are at the tabbedpage and we need to navigate back to the first tab
                        if( result.Success )
                        {
                            //no-op.
                        }
                        else
                        {
                            //check if other tabs mess with the stack
                            if (tabViewModel is DashboardViewModel dashboardViewModel)
                            {
                                // A failed GoBackAsync on the dashboard means the tab is at its
                                // root. On the Home tab the press falls through to Android; on any
                                // other tab it switches to tab 0.
                                if (dashboardViewModel.CurrentTabViewModel is HomeViewModel)
                                {
                                    //close app
                                    base.OnBackPressed();
                                }
                                else
                                {
                                    //bring to home view
                                    dashboardViewModel.SelectedIndex = 0;
                                }
                            }
                            else
                            {
                                // A non-dashboard page that cannot go back is sent to the
                                // dashboard route instead. A failure is only written to debug
                                // output.
                                var dashboardResult = await tabViewModel.NavigationService.NavigateAsync($"//main/navigation/dashboard");
                                if (dashboardResult.Success) { }
                                else
                                { System.Diagnostics.Debug.WriteLine( dashboardResult.ToString() ); }

                            }
                        }
                    });
                }
            }

            else if (Xamarin.Forms.Application.Current.MainPage is NavigationPage np)
            {
                // Outside the master-detail shell, back reaches Android only on the enrollment and
                // login pages. On any other page, or with any other MainPage type, the press is
                // consumed with no action.
                if (np.CurrentPage is EnrollmentPage)
                {
                    base.OnBackPressed();
                }
                else if (np.CurrentPage is LoginPage)
                {
                    base.OnBackPressed();
                }

            }

        }

        /// <summary>
        /// Missing, disabled or outdated Play Services all yield a code other than Success and
        /// count as unavailable.
        /// </summary>
        public static bool ArePlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable( Xamarin.Essentials.Platform.CurrentActivity );
            if (resultCode != ConnectionResult.Success)
            {
                return false;
            }
            return true;
        }

        void CreateNotificationChannel()
        {
            // Notification channels exist only from API 26, so older versions need nothing
            // created.
            if ((int)Build.VERSION.SdkInt < 26)
            {
                return;
            }

            var channel = new NotificationChannel( CHANNEL_ID, "FCM Notifications", NotificationImportance.Default)
            {
                Description = "Firebase Cloud Messages appear in this channel"
            };

            var notificationManager = (NotificationManager)GetSystemService( Android.Content.Context.NotificationService );
            notificationManager.CreateNotificationChannel( channel );
        }

        /// <summary>
        /// Forces FontScale to 1 so the system font size setting does not resize the app's text.
        /// From API 25 (NMr1) a configuration context supplies fresh Resources; older versions
        /// update the existing Resources in place.
        /// </summary>
        public override Android.Content.Res.Resources Resources
        {
            get
            {
                Android.Content.Res.Resources r = base.Resources;
                // When base.Resources is null, a new default Configuration is used.
                Android.Content.Res.Configuration config = r?.Configuration ?? new Android.Content.Res.Configuration();
                config.FontScale = 1;
                if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.NMr1)
                {
                    return CreateConfigurationContext(config).Resources;              
                }
                r.UpdateConfiguration(config, r.DisplayMetrics);
                return r; 
            }
        }

        /// <summary>
        /// Starts GeofenceService through the application context, so it can be called without an
        /// activity. On API 19 and later it then cancels any alarm whose PendingIntent matches this
        /// service intent with request code 0.
        /// </summary>
        public static void StartService()
        {
            Xamarin.Essentials.Platform.AppContext.StartService(new Intent(Xamarin.Essentials.Platform.AppContext, typeof(Services.GeofenceService)));

            if ((int)Android.OS.Build.VERSION.SdkInt >= 19)
            {
                PendingIntent pending = PendingIntent.GetService(Xamarin.Essentials.Platform.AppContext, 0, new Intent(Xamarin.Essentials.Platform.AppContext, typeof(Services.GeofenceService)), PendingIntentFlags.Immutable);

                AlarmManager alarm = (AlarmManager)Xamarin.Essentials.Platform.AppContext.GetSystemService(Service.AlarmService);

                alarm.Cancel(pending);
            }
        }

        /// <summary>
        /// Mirrors StartService: stops GeofenceService, then cancels the same matching alarm.
        /// </summary>
        public static void StopService()
        {
            Xamarin.Essentials.Platform.AppContext.StopService(new Intent(Xamarin.Essentials.Platform.AppContext, typeof(Services.GeofenceService)));

            if ((int)Android.OS.Build.VERSION.SdkInt >= 19)
            {
                PendingIntent pending = PendingIntent.GetService(Xamarin.Essentials.Platform.AppContext, 0, new Intent(Xamarin.Essentials.Platform.AppContext, typeof(Services.GeofenceService)), PendingIntentFlags.Immutable);

                AlarmManager alarm = (AlarmManager)Xamarin.Essentials.Platform.AppContext.GetSystemService(Service.AlarmService);
                alarm.Cancel(pending);
            }
        }
    }
}
