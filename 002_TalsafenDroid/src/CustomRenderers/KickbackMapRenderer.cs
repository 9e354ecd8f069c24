/*
 * Wraps the Google Maps view behind the custom map. Pins get a custom icon, and a tapped pin opens
 * a custom popup and shifts the map. Tapping the popup starts navigation, and camera moves that
 * change the view enough trigger a reload command. Native handlers are attached in OnMapReady,
 * which also captures the element as _map, and they are detached when the element is replaced.
 * Marker taps and SelectedPin changes from bindings both go through OnMarkerClick.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Maps.Android;
using Xamarin.Forms.Platform.Android;
using Prism;
using Prism.Ioc;
using Prism.DryIoc;
using Plugin.CurrentActivity;
using Talsafen.Controls;
using Talsafen.Services;
using Talsafen.Droid.CustomRenderers;
using Xamarin.Essentials;

[assembly: ExportRenderer(typeof(KickbackMap), typeof(KickbackMapRenderer))]
namespace Talsafen.Droid.CustomRenderers
{
    public class KickbackMapRenderer : MapRenderer, GoogleMap.IInfoWindowAdapter
    {
        static BitmapDescriptor PIN_IMAGE = BitmapDescriptorFactory.FromResource(Resource.Drawable.map_pin);

        Marker _lastMarker;
        KickbackMap _map;
        private Marker _userPin;

        /// <summary>
        /// This field is static, so every renderer instance shares the service resolved by the most
        /// recent constructor.
        /// </summary>
        private static ILocationService _locationService;

        /// <summary>
        /// Zero-sized bounds at 0,0 make the first camera-idle ratios divide by zero. The result is
        /// infinite, so the first idle normally passes the threshold and reports.
        /// </summary>
        LatLngBounds _lastBounds = new LatLngBounds(new LatLng(0, 0), new LatLng(0, 0));

        public KickbackMapRenderer(Context context) : base(context)
        {
            // Resolved through the Prism container; the null-conditional chain yields null when
            // the application is not a PrismApplication.
            _locationService = (Xamarin.Forms.Application.Current as PrismApplication)?.Container?.Resolve(typeof(ILocationService)) as ILocationService;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Map> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
            {
                NativeMap.MarkerClick -= OnMarkerClick;
                NativeMap.InfoWindowClick -= OnInfoWindowClick;
                NativeMap.CameraIdle -= OnCameraIdle;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // nameof is evaluated at compile time, so this compares against "SelectedPin" even
            // while _map is still null.
            if (e.PropertyName == nameof(_map.SelectedPin))
            {//  The XAML binding is updating the informaiton window state, so we have to manually update it.
                if (_map?.SelectedPin != null)
                {
                    var marker = GetMarkerForPin(_map.SelectedPin);
                    // A synthetic click reuses the marker-tap path, so a pin selected from code
                    // shows its popup and shifts the camera just as a tap would. The _lastMarker
                    // check in OnMarkerClick stops that path from repeating the work while the
                    // popup is still open.
                    OnMarkerClick(this, new GoogleMap.MarkerClickEventArgs(true, marker));
                }
            }
        }

        protected override MarkerOptions CreateMarker(Pin pin)
        {
            var options = base.CreateMarker(pin);
            options.SetIcon(PIN_IMAGE);
            return options;
        }

        protected override void OnMapReady(GoogleMap nativeMap)
        {
            _map = Element as KickbackMap;
            // Because GetInfoWindow returns null, Google Maps keeps its default popup frame and
            // calls GetInfoContents to fill it.
            NativeMap.SetInfoWindowAdapter(this);
            NativeMap.InfoWindowClick += OnInfoWindowClick;
            NativeMap.MarkerClick += OnMarkerClick;
            NativeMap.CameraIdle += OnCameraIdle;
            // The built-in location dot and button are turned off; CreateUserPin draws the user's
            // position as a separate marker instead.
            NativeMap.UiSettings.ZoomControlsEnabled = false;
            NativeMap.MyLocationEnabled = false;
            NativeMap.UiSettings.MyLocationButtonEnabled = false;
            try
            {
                var location = _locationService.LastGpsPosition;
                CreateUserPin(location);
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // Feature not supported on device
            }
            catch (FeatureNotEnabledException fneEx)
            {
                // Feature is not enabled on device
            }
            catch (PermissionException pEx)
            {
                // Permissions not enabled this app
            }
        }

        /// <summary>
        /// Any previous user marker is removed first, so a null location leaves the map with no
        /// user marker at all.
        /// </summary>
        private void CreateUserPin(Xamarin.Essentials.Location userLocation)
        {
            if (_userPin != null)
                _userPin.Remove();

            if (userLocation == null)
                return;

            var myLocation = new LatLng(userLocation.Latitude, userLocation.Longitude);

            var markerOptions = new MarkerOptions();
            markerOptions.SetPosition(myLocation);
            var myPositionMarker = BitmapDescriptorFactory.FromResource(Resource.Drawable.ic_my_location);
            markerOptions.SetIcon(myPositionMarker);

            _userPin = NativeMap?.AddMarker(markerOptions);
        }


        /// <summary>
        /// Reports the visible region through UpdateLocationsCommand only when its span or centre
        /// differs from the last reported region by more than a tenth of the smaller of the two
        /// spans.
        /// </summary>
        public void OnCameraIdle(object sender, EventArgs e)
        {
            if (NativeMap == null)
                return;

            var currentScreenBounds = NativeMap.Projection.VisibleRegion.LatLngBounds;
            var latitude = Math.Abs(currentScreenBounds.Northeast.Latitude - currentScreenBounds.Southwest.Latitude);
            var longitude = Math.Abs(currentScreenBounds.Southwest.Longitude - currentScreenBounds.Northeast.Longitude);

            var lastLatitude = Math.Abs(_lastBounds.Northeast.Latitude - _lastBounds.Southwest.Latitude);
            var lastLongitude = Math.Abs(_lastBounds.Southwest.Longitude - _lastBounds.Northeast.Longitude);

            // calculates the ratio between what's currently being updated with the latitude / longitude
            var minLatitude = Math.Min(latitude, lastLatitude);
            var minLongitude = Math.Min(longitude, lastLongitude);

            // Example: a last latitude span of 1.0 and a new span of 1.2 gives 0.2 / 1.0 = 0.2,
            // which is above 0.1, so the region is reported. A new span of 1.05 gives 0.05, and
            // nothing happens.
            var changeX = Math.Abs(latitude - lastLatitude) / minLatitude;
            var changeY = Math.Abs(longitude - lastLongitude) / minLongitude;

            var centerChangeX = Math.Abs(currentScreenBounds.Center.Latitude - _lastBounds.Center.Latitude) / minLatitude;
            var centerChangeY = Math.Abs(currentScreenBounds.Center.Longitude - _lastBounds.Center.Longitude) / minLongitude;

            if (changeX > 0.1 || changeY > 0.1 || centerChangeX > 0.1 || centerChangeY > 0.1)
            {
                var span = new MapSpan(new Position(currentScreenBounds.Center.Latitude, currentScreenBounds.Center.Longitude), latitude, longitude);
                if (_map?.UpdateLocationsCommand?.CanExecute(span) == true)
                {
                    _map.UpdateLocationsCommand.Execute(span);
                    // Bounds are stored only when the command ran, so a refused command leaves the
                    // next comparison against the older region.
                    _lastBounds = currentScreenBounds;
                }
            }
        }

        public Android.Views.View GetInfoContents(Marker marker)
        {
            var inflater = Android.App.Application.Context.GetSystemService(Context.LayoutInflaterService) as
                Android.Views.LayoutInflater;
            if (inflater is null) return null;

            var view = inflater.Inflate(Resource.Layout.map_popup, null);
            var infoTitle = view.FindViewById<TextView>(Resource.Id.InfoWindowTitle);
            var infoSnippet = view.FindViewById<TextView>(Resource.Id.InfoWindowSnippet);
            if (infoTitle != null) infoTitle.Text = marker.Title;
            if (infoSnippet != null) infoSnippet.Text = marker.Snippet;
            return view;
        }

        public Android.Views.View GetInfoWindow(Marker marker)
        {
            return null;
        }

        /// <summary>
        /// Opens the marker's coordinates as a google.navigation URI, which hands off to
        /// turn-by-turn navigation in an app that handles it.
        /// </summary>
        public void OnInfoWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs e)
        {
            var pos = e.Marker.Position;
            var geoUri = Android.Net.Uri.Parse($"google.navigation:q={pos.Latitude},{pos.Longitude}");
            var mapIntent = new Intent(Intent.ActionView, geoUri);
            Context.StartActivity(mapIntent);
        }

        public void OnMarkerClick(object sender, GoogleMap.MarkerClickEventArgs e)
        {
            // Marking the event handled stops the map's default tap behaviour, so this method
            // shows the popup and moves the camera itself.
            e.Handled = true;
            // Tapping the same marker again while its popup is open does nothing, which keeps the
            // camera from shifting a second time; once a map tap has closed the popup, it reopens.
            if (_lastMarker == e.Marker && (e.Marker == null || e.Marker.IsInfoWindowShown))
            {
                return;
            }
            e.Marker.ShowInfoWindow();

            // The camera centre is placed one seventh of the visible latitude span north of the
            // marker, which pushes the marker below centre to make room for the popup. With a span
            // of 0.7 degrees, the centre sits 0.1 degrees north of the marker.
            double latitude = NativeMap.Projection.VisibleRegion.LatLngBounds.Northeast.Latitude - NativeMap.Projection.VisibleRegion.LatLngBounds.Southwest.Latitude;
            NativeMap.MoveCamera(CameraUpdateFactory.NewLatLng(
                new LatLng(e.Marker.Position.Latitude + latitude / 7,e.Marker.Position.Longitude)));

            _lastMarker = e.Marker;

            var selectedPin = GetPinForMarker(e.Marker);
            if (selectedPin != null)
            {
                _map.SelectedPin = selectedPin;
            }
        }
    }
}
