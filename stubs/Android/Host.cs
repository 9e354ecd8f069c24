// Stand-in for Mono.Android (Android.App, Android.Content, Android.OS, Android.Runtime, Java.Lang): a headless activity/service host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Xamarin.Forms.Platform.Android;

namespace Android.App
{
    // Device-facing state of the headless phone.
    public static class AndroidHost
    {
        public static readonly List<Activity> Activities = new List<Activity>();
        public static readonly List<Notification> Notifications = new List<Notification>();
        public static readonly List<NotificationChannel> Channels = new List<NotificationChannel>();
        public static readonly Dictionary<Type, Service> Services = new Dictionary<Type, Service>();
        public static readonly List<PendingIntent> LocationRequests = new List<PendingIntent>();
        public static readonly List<Intent> ExternalIntents = new List<Intent>();
        public static readonly List<object> Dialogs = new List<object>();
        public static readonly List<string> AnalyticsLog = new List<string>();
        public static bool PlayServicesAvailable = true;
        public static bool NotificationsEnabled = true;
        public static Application App;

        public static Activity CurrentActivity => Activities.LastOrDefault(a => !a.IsFinishing);
        public static Context AppContext => (Context)App ?? CurrentActivity;

        internal static Context Ctx(Context c) => c ?? AppContext ?? (App = new Application());

        internal static T Create<T>(Type t) where T : class
        {
            if (t == null || !typeof(T).IsAssignableFrom(t)) return null;
            return (T)Activator.CreateInstance(t, true);
        }

        public static void StartApplication(Type appType)
        {
            // The app's own files (its Documents folder) live in the device's data folder, as Android gives each app its files dir.
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", System.IO.Directory.CreateDirectory(Xamarin.Essentials.DeviceStandIn.DataFolder).FullName);
            App = appType == null ? new Application() : (Application)Activator.CreateInstance(appType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            App.OnCreate();
        }

        // Starts the activity an explicit intent names (ClearTop reuses a running one), or records an external intent.
        public static void StartActivity(Intent intent)
        {
            if (intent.ComponentType == null || !typeof(Activity).IsAssignableFrom(intent.ComponentType))
            {
                ExternalIntents.Add(intent);
                Android.Util.Log.Info("AndroidHost", $"external activity: {intent}");
                if (intent.Action == Intent.ActionView && intent.Data != null) Xamarin.Essentials.Launcher.TryOpenAsync(intent.Data.ToString());
                return;
            }
            if ((intent.Flags & ActivityFlags.ClearTop) != 0)
            {
                var old = Activities.FirstOrDefault(a => a.GetType() == intent.ComponentType && !a.IsFinishing);
                if (old != null)
                    foreach (var a in Activities.SkipWhile(a => a != old).ToList()) a.Finish();
            }
            CurrentActivity?.Pause();
            var act = Create<Activity>(intent.ComponentType);
            act.Intent = intent;
            Activities.Add(act);
            act.Create(null);
            act.Resume();
        }

        public static void Sleep() => CurrentActivity?.Pause();
        public static void Resume() => CurrentActivity?.Resume();
        public static void Back() => CurrentActivity?.OnBackPressed();

        // Taps a posted notification: sends its content intent.
        public static void Tap(Notification n)
        {
            if (n.AutoCancel) Notifications.Remove(n);
            n.ContentIntent?.Send();
        }

        // Delivers a location fix to every receiver registered for location updates.
        public static void DeliverLocation(double latitude, double longitude)
        {
            var result = new Android.Gms.Location.LocationResult(new Android.Locations.Location { Latitude = latitude, Longitude = longitude });
            foreach (var p in LocationRequests.ToList())
            {
                var i = p.Intent.Clone();
                i.Put(Android.Gms.Location.LocationResult.ExtraKey, result);
                p.Send(i);
            }
        }

        // Delivers a push message to the app's FirebaseMessagingService.
        public static void DeliverMessage(Firebase.Messaging.RemoteMessage message) => ToMessagingService(s => s.OnMessageReceived(message));

        // Firebase hands the install's registration token to the messaging service once it is initialized.
        internal static void DeliverToken()
        {
            var file = System.IO.Path.Combine(Xamarin.Essentials.DeviceStandIn.DataFolder, "firebase-token");
            if (!System.IO.File.Exists(file))
            {
                System.IO.Directory.CreateDirectory(Xamarin.Essentials.DeviceStandIn.DataFolder);
                System.IO.File.WriteAllText(file, Guid.NewGuid().ToString("N"));
            }
            var token = System.IO.File.ReadAllText(file);
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => ToMessagingService(s => s.OnNewToken(token)));
        }

        static void ToMessagingService(Action<Firebase.Messaging.FirebaseMessagingService> deliver)
        {
            var t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return Type.EmptyTypes; } })
                .FirstOrDefault(x => !x.IsAbstract && x != typeof(Firebase.Messaging.FirebaseMessagingService) && typeof(Firebase.Messaging.FirebaseMessagingService).IsAssignableFrom(x));
            if (t == null) return;
            var i = new Intent(AppContext, t).SetAction("com.google.firebase.MESSAGING_EVENT");
            try { deliver((Firebase.Messaging.FirebaseMessagingService)StartService(i)); }
            finally { StopService(i); }
        }

        public static Service StartService(Intent intent)
        {
            if (!Services.TryGetValue(intent.ComponentType, out var s))
            {
                s = Create<Service>(intent.ComponentType);
                Services[intent.ComponentType] = s;
            }
            // A service created here gets no OnCreate call before OnStartCommand, and startId is
            // always 1, unlike Android, which calls onCreate on a new instance and gives each
            // start a new, higher startId.
            s.OnStartCommand(intent, 0, 1);
            return s;
        }

        /// <summary>
        /// Stopping only drops the instance from the host's map here, with no OnDestroy call,
        /// unlike Android, which calls onDestroy on the stopped service.
        /// </summary>
        public static bool StopService(Intent intent) => Services.Remove(intent.ComponentType);

        // Each element's renderer, created once (the one registered for its type, as ExportRenderer names it).
        public static readonly ConditionalWeakTable<Xamarin.Forms.VisualElement, IVisualElementRenderer> Renderers = new ConditionalWeakTable<Xamarin.Forms.VisualElement, IVisualElementRenderer>();

        public static IVisualElementRenderer CreateRenderer(Xamarin.Forms.VisualElement element, Context context = null)
        {
            if (Renderers.TryGetValue(element, out var r)) return r;
            r = Xamarin.Forms.Internals.Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, Ctx(context ?? CurrentActivity));
            if (r == null) return null;
            Renderers.Add(element, r);
            r.SetElement(element);
            return r;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { public bool Exported { get; set; } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute { public bool Exported { get; set; } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    public class Application : Context
    {
        public Application() { }
        public Application(IntPtr javaReference, JniHandleOwnership transfer) { }
        public static Context Context => AndroidHost.Ctx(null);
        public virtual void OnCreate() { AndroidHost.App ??= this; }
    }

    public class Activity : Context
    {
        Android.Views.ViewGroup _content;
        bool _resumed;
        public Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        internal void Create(Bundle b) => OnCreate(b);
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        internal void Resume() { if (_resumed || IsFinishing) return; _resumed = true; OnResume(); }
        internal void Pause() { if (!_resumed) return; _resumed = false; OnPause(); }

        public virtual void OnBackPressed() => Finish();
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults) { }

        public virtual void Finish()
        {
            if (IsFinishing) return;
            Pause();
            IsFinishing = true;
            AndroidHost.Activities.Remove(this);
            AndroidHost.CurrentActivity?.Resume();
        }

        public Android.Views.ViewGroup Content => _content ??= new Android.Views.ViewGroup(this) { Id = Android.Resource.Id.Content };
        public Android.Views.View FindViewById(int id) => Content.FindViewById(id);
    }

    public class Service : Context
    {
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public virtual IBinder OnBind(Intent intent) => null;
    }

    public enum StartCommandResult { Sticky = 1 }
    [Flags] public enum StartCommandFlags { }

    public enum NotificationImportance { Default = 3 }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    public class Notification : Java.Lang.Object
    {
        public int Id { get; internal set; }
        public string ChannelId { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public int SmallIcon { get; set; }
        public bool AutoCancel { get; set; }
        public PendingIntent ContentIntent { get; set; }
        public override string ToString() => $"[{Id}] {Title}: {Text}";
    }

    public class NotificationManager : Java.Lang.Object
    {
        public void CreateNotificationChannel(NotificationChannel channel)
        {
            AndroidHost.Channels.RemoveAll(c => c.Id == channel.Id);
            AndroidHost.Channels.Add(channel);
        }

        public void Notify(int id, Notification notification)
        {
            notification.Id = id;
            AndroidHost.Notifications.RemoveAll(n => n.Id == id);
            AndroidHost.Notifications.Add(notification);
            Android.Util.Log.Info("Notification", notification.ToString());
        }

        public bool AreNotificationsEnabled() => AndroidHost.NotificationsEnabled;
    }

    public class AlarmManager : Java.Lang.Object
    {
        // No alarm is ever set here, so there is none to cancel.
        public void Cancel(PendingIntent operation) { }
    }

    [Flags]
    public enum PendingIntentFlags { UpdateCurrent = 0x8000000, Immutable = 0x4000000, Mutable = 0x2000000 }

    public class PendingIntent : Java.Lang.Object
    {
        enum Kind { Activity, Service, Broadcast }
        readonly Kind _kind;
        readonly Context _context;
        public int RequestCode { get; }
        public Intent Intent { get; }
        PendingIntent(Kind kind, Context c, int code, Intent i) { _kind = kind; _context = c; RequestCode = code; Intent = i; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(Kind.Activity, context, requestCode, intent, flags);
        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(Kind.Service, context, requestCode, intent, flags);
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(Kind.Broadcast, context, requestCode, intent, flags);

        // One pending intent lives per kind, request code and intent (extras aside): asking again gives the
        // existing one, which takes the new intent's extras only with UpdateCurrent.
        static readonly List<PendingIntent> s_live = new List<PendingIntent>();
        /// <summary>
        /// Matching here looks only at kind, request code, component and action, unlike Android,
        /// whose Intent.filterEquals also compares data, type and categories; so two intents that
        /// differ only in their data share one pending intent in this stub.
        /// </summary>
        static PendingIntent Get(Kind kind, Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            var p = new PendingIntent(kind, context, requestCode, intent);
            lock (s_live)
            {
                var old = s_live.FirstOrDefault(p.Equals);
                if (old == null) { s_live.Add(p); return p; }
                if ((flags & PendingIntentFlags.UpdateCurrent) != 0) old.Intent.ReplaceExtras(intent);
                return old;
            }
        }

        public void Send() => Send(Intent);

        internal void Send(Intent i)
        {
            switch (_kind)
            {
                case Kind.Activity: AndroidHost.StartActivity(i); break;
                case Kind.Service: AndroidHost.StartService(i); break;
                default: AndroidHost.Create<BroadcastReceiver>(i.ComponentType)?.OnReceive(AndroidHost.Ctx(_context), i); break;
            }
        }

        public override bool Equals(object obj) => obj is PendingIntent p && p._kind == _kind && p.RequestCode == RequestCode
            && p.Intent.ComponentType == Intent.ComponentType && p.Intent.Action == Intent.Action;
        public override int GetHashCode() => HashCode.Combine(_kind, RequestCode, Intent.ComponentType, Intent.Action);
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string AlarmService = "alarm";
        public const string LayoutInflaterService = "layout_inflater";
        static readonly Dictionary<string, object> s_services = new Dictionary<string, object>();
        Android.Content.Res.Resources _resources;

        public virtual Android.Content.Res.Resources Resources => _resources ??= new Android.Content.Res.Resources();
        /// <summary>
        /// This stub always returns the same fixed name, unlike Android, which gives the app's own
        /// package name from its manifest.
        /// </summary>
        public string PackageName => "com.talsafen.android";

        public virtual void StartActivity(Intent intent) => AndroidHost.StartActivity(intent);
        public virtual void StartService(Intent service) => AndroidHost.StartService(service);
        public virtual bool StopService(Intent service) => AndroidHost.StopService(service);

        /// <summary>
        /// One instance per service name is shared by every context here, so the LayoutInflater
        /// stays bound to whichever context asked first, unlike Android, which binds the inflater
        /// to the context that asks; unknown names give null, as in Android.
        /// </summary>
        public virtual object GetSystemService(string name)
        {
            lock (s_services)
            {
                if (!s_services.TryGetValue(name, out var s))
                    s_services[name] = s = name switch
                    {
                        NotificationService => new Android.App.NotificationManager(),
                        AlarmService => new Android.App.AlarmManager(),
                        LayoutInflaterService => new Android.Views.LayoutInflater(this),
                        _ => null,
                    };
                return s;
            }
        }

        /// <summary>
        /// Any nonzero id gives a bitmap drawable in this stub, unlike Android, which throws
        /// Resources.NotFoundException for an id the app does not define.
        /// </summary>
        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => id == 0 ? throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x0") : new Android.Graphics.Drawables.BitmapDrawable(Resources, new Android.Graphics.Bitmap { ResourceId = id });

        public Context CreateConfigurationContext(Android.Content.Res.Configuration overrideConfiguration)
        {
            var c = new Context();
            c._resources = new Android.Content.Res.Resources(overrideConfiguration, (_resources ??= new Android.Content.Res.Resources()).DisplayMetrics);
            return c;
        }
    }

    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000, ClearTop = 0x4000000 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        Bundle _extras;

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        /// <summary>
        /// The context argument is ignored here, unlike Android, which takes the component's
        /// package from it.
        /// </summary>
        public Intent(Context packageContext, Type type) { ComponentType = type; }

        public Type ComponentType { get; set; }
        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }
        public Bundle Extras => _extras == null || _extras.IsEmpty ? null : new Bundle(_extras);

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, string[] value) => Put(name, value);
        internal Intent Put(string name, object value) { (_extras ??= new Bundle()).Put(name, value); return this; }

        public string GetStringExtra(string name) => _extras?.GetString(name);
        internal void ReplaceExtras(Intent src) => _extras = src._extras == null ? null : new Bundle(src._extras);

        public Intent Clone()
        {
            var i = new Intent { ComponentType = ComponentType, Action = Action, Data = Data, Type = Type, Flags = Flags };
            if (_extras != null) i._extras = new Bundle(_extras);
            return i;
        }

        public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser).Put(ExtraIntent, target).Put(ExtraTitle, title);

        public override string ToString() => $"Intent {{ act={Action} dat={Data} cmp={ComponentType?.Name} extras={_extras} }}";
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Portrait = 1 }
    [Flags] public enum ConfigChanges { Keyboard = 16, Orientation = 128 }
    /// <summary>
    /// This enum has no members here, unlike Android, which defines Granted as 0 and Denied as -1.
    /// </summary>
    public enum Permission { }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        public float FontScale { get; set; } = 1;
    }

    public class Resources : Java.Lang.Object
    {
        public Resources() : this(new Configuration(), new Android.Util.DisplayMetrics()) { }
        public Resources(Configuration c, Android.Util.DisplayMetrics m) { Configuration = c; DisplayMetrics = m; }
        public Configuration Configuration { get; private set; }
        public Android.Util.DisplayMetrics DisplayMetrics { get; private set; }
        public void UpdateConfiguration(Configuration config, Android.Util.DisplayMetrics metrics) { Configuration = config; DisplayMetrics = metrics ?? DisplayMetrics; }

        // Looks the name up in the app's generated Resource class (Resource.<type>.<name>); 0 when unknown.
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t;
                try { t = a.GetTypes().FirstOrDefault(x => string.Equals(x.Name, defType, StringComparison.OrdinalIgnoreCase) && x.DeclaringType?.Name == "Resource" && x.DeclaringType.Namespace != "Android"); }
                catch { continue; }
                var f = t?.GetField(name);
                if (f != null) return Convert.ToInt32(f.GetValue(null));
            }
            return 0;
        }

        public class NotFoundException : Exception { public NotFoundException(string message) : base(message) { } }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _map;
        public Bundle() { _map = new Dictionary<string, object>(); }
        public Bundle(Bundle b) { _map = new Dictionary<string, object>(b._map); }
        public bool IsEmpty => _map.Count == 0;
        public bool ContainsKey(string key) => _map.ContainsKey(key);
        public object Get(string key) => _map.TryGetValue(key, out var v) ? v : null;
        /// <summary>
        /// Any stored value is turned into text with ToString here, unlike Android, whose getString
        /// gives null when the value under the key is not a string.
        /// </summary>
        public string GetString(string key) => Get(key)?.ToString();
        public void PutString(string key, string value) => _map[key] = value;
        internal void Put(string key, object value) => _map[key] = value;
        public override string ToString() => "{" + string.Join(", ", _map.Select(kv => kv.Key + "=" + kv.Value)) + "}";
    }

    public interface IBinder { }

    public enum BuildVersionCodes { NMr1 = 25, Tiramisu = 33 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// This stub always reports API level 33, unlike Android, which reports the level of
            /// the device it runs on.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0 }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace Android.Util
{
    public static class Log
    {
        /// <summary>
        /// Lines go to standard error and the result is always 0 in this stub, unlike Android,
        /// which writes to logcat and returns the number of bytes written.
        /// </summary>
        static int Write(string level, string tag, string msg) { Console.Error.WriteLine($"{level}/{tag}: {msg}"); return 0; }
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// A new DisplayMetrics here starts as a 1080 by 1920 screen at density 3, unlike Android,
        /// whose constructor leaves these fields at 0.
        /// </summary>
        public float Density { get; set; } = 3;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string _s;
        Uri(string s) { _s = s; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => _s;
    }
}

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}

namespace Java.Lang
{
    public class Object
    {
        public Object() { }
        public Object(IntPtr handle, JniHandleOwnership transfer) { }
    }
}
