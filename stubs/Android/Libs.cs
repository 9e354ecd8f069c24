// Stand-in for Play Services, Firebase, App Center, Xamarin.Forms.Maps.Android and the plug-ins' Android parts, on the headless host.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Xamarin.Forms.Platform.Android;
using APermission = Android.Content.PM.Permission;

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object { public const int Success = 0; public const int ServiceMissing = 1; }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
        /// <summary>
        /// Only Success or ServiceMissing can come back here, chosen by
        /// AndroidHost.PlayServicesAvailable, whereas Play Services checks the device and can also
        /// report other codes, such as a service that needs an update or is disabled.
        /// </summary>
        public int IsGooglePlayServicesAvailable(Context context) => AndroidHost.PlayServicesAvailable ? ConnectionResult.Success : ConnectionResult.ServiceMissing;
    }
}

namespace Android.Gms.Location
{
    public class LocationRequest : Java.Lang.Object
    {
        public const int PriorityBalancedPowerAccuracy = 102;
        public int Priority { get; private set; }
        public long Interval { get; private set; }
        public long FastestInterval { get; private set; }
        public float SmallestDisplacement { get; private set; }
        public LocationRequest SetPriority(int priority) { Priority = priority; return this; }
        public LocationRequest SetInterval(long millis) { Interval = millis; return this; }
        public LocationRequest SetFastestInterval(long millis) { FastestInterval = millis; return this; }
        public LocationRequest SetSmallestDisplacement(float meters) { SmallestDisplacement = meters; return this; }
    }

    public class LocationResult : Java.Lang.Object
    {
        internal const string ExtraKey = "com.google.android.gms.location.EXTRA_LOCATION_RESULT";
        public LocationResult(params Android.Locations.Location[] locations) { Locations = locations; }
        public IList<Android.Locations.Location> Locations { get; }
        public Android.Locations.Location LastLocation => Locations.LastOrDefault();
        public static LocationResult ExtractResult(Intent intent) => intent?.Extras?.Get(ExtraKey) as LocationResult;
    }

    public class FusedLocationProviderClient : Java.Lang.Object
    {
        public LocationRequest Request { get; private set; }

        public Task RequestLocationUpdatesAsync(LocationRequest request, PendingIntent callbackIntent)
        {
            Request = request;
            // No location is ever fetched here: the callback intent is only recorded in
            // AndroidHost.LocationRequests, with an earlier equal intent replaced, unlike Play
            // Services, which goes on to deliver location results to that intent.
            AndroidHost.LocationRequests.RemoveAll(p => p.Equals(callbackIntent));
            AndroidHost.LocationRequests.Add(callbackIntent);
            return Task.CompletedTask;
        }

        public Task RemoveLocationUpdatesAsync(PendingIntent callbackIntent)
        {
            AndroidHost.LocationRequests.RemoveAll(p => p.Equals(callbackIntent));
            return Task.CompletedTask;
        }
    }

    public static class LocationServices
    {
        public static FusedLocationProviderClient GetFusedLocationProviderClient(Context context) => new FusedLocationProviderClient();
    }
}

namespace Android.Gms.Maps
{
    public class MapView : Android.Views.View
    {
        public MapView(Context context) : base(context) { }
        public GoogleMap Map { get; } = new GoogleMap();
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLng(LatLng latLng) => new CameraUpdate(latLng);
    }

    public class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(LatLng target, LatLngBounds bounds = null) { Target = target; Bounds = bounds; }
        public LatLng Target { get; }
        internal LatLngBounds Bounds { get; }
    }

    public class UiSettings : Java.Lang.Object
    {
        public bool ZoomControlsEnabled { get; set; } = true;
        public bool MyLocationButtonEnabled { get; set; } = true;
    }

    public class VisibleRegion : Java.Lang.Object
    {
        public VisibleRegion(LatLngBounds bounds) { LatLngBounds = bounds; }
        public LatLngBounds LatLngBounds { get; }
    }

    public class Projection : Java.Lang.Object
    {
        readonly GoogleMap _map;
        internal Projection(GoogleMap map) { _map = map; }
        public VisibleRegion VisibleRegion => new VisibleRegion(_map.Bounds);
    }

    // No map is drawn: the camera is a centre and span, markers are a list.
    public class GoogleMap : Java.Lang.Object
    {
        public GoogleMap() { Bounds = new LatLngBounds(new LatLng(-0.025, -0.025), new LatLng(0.025, 0.025)); }
        public List<Marker> Markers { get; } = new List<Marker>();
        public LatLngBounds Bounds { get; set; }
        public IInfoWindowAdapter InfoWindowAdapter { get; private set; }
        public UiSettings UiSettings { get; } = new UiSettings();
        public bool MyLocationEnabled { get; set; }
        public Projection Projection => new Projection(this);
        public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;
        public event EventHandler<MarkerClickEventArgs> MarkerClick;
        public event EventHandler CameraIdle;

        public void SetInfoWindowAdapter(IInfoWindowAdapter adapter) => InfoWindowAdapter = adapter;

        public Marker AddMarker(MarkerOptions options)
        {
            var m = new Marker(this, options);
            Markers.Add(m);
            return m;
        }

        public void MoveCamera(CameraUpdate update)
        {
            var c = Bounds.Center; var t = update.Target;
            Bounds = update.Bounds ?? new LatLngBounds(new LatLng(Bounds.Southwest.Latitude - c.Latitude + t.Latitude, Bounds.Southwest.Longitude - c.Longitude + t.Longitude),
                new LatLng(Bounds.Northeast.Latitude - c.Latitude + t.Latitude, Bounds.Northeast.Longitude - c.Longitude + t.Longitude));
            // CameraIdle fires synchronously inside MoveCamera, whereas the real map raises its
            // camera-idle callback later, once the camera has settled.
            CameraIdle?.Invoke(this, EventArgs.Empty);
        }

        public bool ClickMarker(Marker marker)
        {
            var e = new MarkerClickEventArgs(false, marker);
            MarkerClick?.Invoke(this, e);
            // A click that is not handled only opens the info window here; the real map also moves
            // the camera to the marker by default.
            if (!e.Handled) marker.ShowInfoWindow();
            return e.Handled;
        }

        public void ClickInfoWindow(Marker marker) => InfoWindowClick?.Invoke(this, new InfoWindowClickEventArgs(marker));

        // A tap on the map away from the markers closes the open info window.
        public void ClickMap() { foreach (var m in Markers) m.IsInfoWindowShown = false; }

        public interface IInfoWindowAdapter
        {
            Android.Views.View GetInfoContents(Marker marker);
            Android.Views.View GetInfoWindow(Marker marker);
        }

        public class InfoWindowClickEventArgs : EventArgs
        {
            public InfoWindowClickEventArgs(Marker marker) { Marker = marker; }
            public Marker Marker { get; }
        }

        public class MarkerClickEventArgs : EventArgs
        {
            public MarkerClickEventArgs(bool handled, Marker marker) { Handled = handled; Marker = marker; }
            public bool Handled { get; set; }
            public Marker Marker { get; }
        }
    }
}

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class LatLngBounds : Java.Lang.Object
    {
        public LatLngBounds(LatLng southwest, LatLng northeast) { Southwest = southwest; Northeast = northeast; }
        public LatLng Southwest { get; }
        public LatLng Northeast { get; }
        public LatLng Center => new LatLng((Southwest.Latitude + Northeast.Latitude) / 2, (Southwest.Longitude + Northeast.Longitude) / 2);
    }

    public class BitmapDescriptor : Java.Lang.Object { public int ResourceId { get; internal set; } }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor { ResourceId = resourceId };
    }

    public class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }
        public string Title { get; private set; }
        public string Snippet { get; private set; }
        public BitmapDescriptor Icon { get; private set; }
        public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
        public MarkerOptions SetTitle(string title) { Title = title; return this; }
        public MarkerOptions SetSnippet(string snippet) { Snippet = snippet; return this; }
        public MarkerOptions SetIcon(BitmapDescriptor icon) { Icon = icon; return this; }
    }

    public class Marker : Java.Lang.Object
    {
        readonly GoogleMap _map;
        internal Marker(GoogleMap map, MarkerOptions o) { _map = map; Position = o.Position; Title = o.Title; Snippet = o.Snippet; Icon = o.Icon; }
        public LatLng Position { get; set; }
        public string Title { get; set; }
        public string Snippet { get; set; }
        public BitmapDescriptor Icon { get; }
        public bool IsInfoWindowShown { get; internal set; }
        public Android.Views.View InfoWindow { get; private set; }
        public void Remove() => _map.Markers.Remove(this);

        public void ShowInfoWindow()
        {
            foreach (var m in _map.Markers) m.IsInfoWindowShown = false;
            IsInfoWindowShown = true;
            InfoWindow = _map.InfoWindowAdapter?.GetInfoWindow(this) ?? _map.InfoWindowAdapter?.GetInfoContents(this);
        }
    }
}

namespace Xamarin.Forms.Maps.Android
{
    public class MapRenderer : ViewRenderer<Map, MapView>
    {
        readonly Dictionary<Pin, Marker> _markers = new Dictionary<Pin, Marker>();
        public MapRenderer(Context context) : base(context) { }
        protected GoogleMap NativeMap { get; private set; }

        protected override void OnElementChanged(ElementChangedEventArgs<Map> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null) e.OldElement.Pins.CollectionChanged -= OnPinsChanged;
            if (e.NewElement == null) return;
            NativeMap = Control.Map;
            e.NewElement.Pins.CollectionChanged += OnPinsChanged;
            // OnMapReady runs synchronously during OnElementChanged, while the Forms renderer gets
            // the map asynchronously through the map-ready callback.
            OnMapReady(NativeMap);
            OnPinsChanged(null, null);
            if (e.NewElement.LastMoveToRegion != null) MoveToRegion(e.NewElement.LastMoveToRegion);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == nameof(Map.LastMoveToRegion)) MoveToRegion(Element.LastMoveToRegion);
        }

        // The camera shows the whole region, widened only as far as the map's shape asks (a portrait phone
        // screen until the map has a size).
        void MoveToRegion(MapSpan span)
        {
            var aspect = Element.Width > 0 && Element.Height > 0 ? Element.Height / Element.Width : 16.0 / 9.0;
            var cos = Math.Cos(span.Center.Latitude * Math.PI / 180);
            var lat = Math.Max(span.LatitudeDegrees, span.LongitudeDegrees * cos * aspect);
            var lon = lat / aspect / cos;
            var c = span.Center;
            NativeMap.MoveCamera(new CameraUpdate(null, new LatLngBounds(new LatLng(c.Latitude - lat / 2, c.Longitude - lon / 2), new LatLng(c.Latitude + lat / 2, c.Longitude + lon / 2))));
        }

        void OnPinsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Every pin change rebuilds all markers from Element.Pins, whatever the change was,
            // instead of adding or removing just the changed pins.
            foreach (var m in _markers.Values) m.Remove();
            _markers.Clear();
            foreach (var pin in Element.Pins) _markers[pin] = NativeMap.AddMarker(CreateMarker(pin));
        }

        protected virtual void OnMapReady(GoogleMap map) { }

        protected virtual MarkerOptions CreateMarker(Pin pin) => new MarkerOptions()
            .SetPosition(new LatLng(pin.Position.Latitude, pin.Position.Longitude)).SetTitle(pin.Label).SetSnippet(pin.Address);

        protected Marker GetMarkerForPin(Pin pin) => pin != null && _markers.TryGetValue(pin, out var m) ? m : null;
        protected Pin GetPinForMarker(Marker marker) => _markers.FirstOrDefault(kv => kv.Value == marker).Key;
    }
}

namespace Xamarin
{
    public static class FormsMaps
    {
        public static bool IsInitialized { get; private set; }
        /// <summary>
        /// Only the call is recorded; no maps initialisation happens.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle) => IsInitialized = true;
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Activity CurrentActivity => AndroidHost.CurrentActivity;
        public static Context AppContext => AndroidHost.AppContext;
        public static void Init(Activity activity, Bundle bundle) { }
        /// <summary>
        /// Permission results are dropped, so no pending Xamarin.Essentials permission request is
        /// completed by this stub.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, APermission[] grantResults) { }
    }
}

namespace Firebase
{
    public class FirebaseApp : Java.Lang.Object
    {
        public static FirebaseApp Instance { get; private set; }
        public static FirebaseApp InitializeApp(Context context)
        {
            if (Instance == null) { Instance = new FirebaseApp(); Android.App.AndroidHost.DeliverToken(); }
            return Instance;
        }
    }
}

namespace Firebase.Analytics
{
    // Events go to AndroidHost.AnalyticsLog.
    public class FirebaseAnalytics : Java.Lang.Object
    {
        static readonly FirebaseAnalytics s_instance = new FirebaseAnalytics();
        public static FirebaseAnalytics GetInstance(Context context) => s_instance;
        static void Add(string s) { lock (AndroidHost.AnalyticsLog) AndroidHost.AnalyticsLog.Add(s); }
        public void LogEvent(string name, Bundle parameters) => Add($"event {name} {parameters}");
        public void SetUserProperty(string name, string value) => Add($"user {name}={value}");
        public void SetCurrentScreen(Activity activity, string screenName, string screenClassOverride) => Add($"screen {screenName} {screenClassOverride}");
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage : Java.Lang.Object
    {
        readonly Notification _notification;

        // A data-only message (no title/body) has no notification part.
        public RemoteMessage(IDictionary<string, string> data, string title = null, string body = null, string from = "/topics/all")
        {
            Data = data ?? new Dictionary<string, string>();
            From = from;
            if (title != null || body != null) _notification = new Notification(title, body);
        }

        public string From { get; }
        public IDictionary<string, string> Data { get; }
        public Notification GetNotification() => _notification;

        public class Notification : Java.Lang.Object
        {
            public Notification(string title, string body) { Title = title; Body = body; }
            public string Title { get; }
            public string Body { get; }
        }
    }

    public class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }
        public virtual void OnNewToken(string token) { }
    }
}

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static bool Configured { get; private set; }
        public static Type[] Services { get; private set; } = Type.EmptyTypes;

        public static void Start(string appSecret, params Type[] services)
        {
            Configured = true;
            Services = Services.Concat(services).Distinct().ToArray();
        }
    }
}

namespace Microsoft.AppCenter.Analytics { public static class Analytics { } }
namespace Microsoft.AppCenter.Crashes { public static class Crashes { } }

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static bool IsInitialized { get; private set; }
        public static void Init(Context context) => IsInitialized = true;
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Context AppContext { get; }
        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new Impl();

        sealed class Impl : ICurrentActivity
        {
            public Context AppContext => AndroidHost.AppContext;
            public void Init(Activity activity, Bundle bundle) { }
        }
    }
}

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
        /// <summary>
        /// As with the Essentials stub, the results are ignored, and no pending request of this
        /// plug-in is completed.
        /// </summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, APermission[] grantResults) { }
    }
}

namespace ZXing.Net.Mobile.Android
{
    public static class PermissionsHandler
    {
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, APermission[] grantResults) { }
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform { public static void Init() { } }
}

namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static bool? FastRenderer { get; private set; }
        public static void Init(bool? enableFastRenderer) => FastRenderer = enableFastRenderer;
    }
}

namespace Forms9Patch.Droid
{
    public static class Settings
    {
        public static Context Context { get; private set; }
        public static void Initialize(Context context) => Context = context;
    }
}

namespace Plugin.InputKit.Platforms.Droid
{
    public static class Config
    {
        public static void Init(Context context, Bundle bundle) { }
    }
}
