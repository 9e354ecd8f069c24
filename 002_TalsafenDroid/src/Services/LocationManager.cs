/*
 * Gets sparse, power-balanced location fixes from the Google Play Services fused provider and has
 * them delivered as broadcasts. StartLocationUpdates starts the app service and registers a
 * PendingIntent, and StopLocationUpdates undoes both. LocationUpdateBroadcastReceiver passes each
 * fix back through LocationUpdateReceived, which raises LocationUpdated.
 */
using System;
using Android.App;
using Android.Content;
using Android.Gms.Location;
using Android.OS;
using Android.Util;
using Talsafen.Services;
using Plugin.Geolocator.Abstractions;
using Talsafen.Events;
using Xamarin.Essentials;

namespace Talsafen.Droid.Services
{
    public class LocationManager : IBackgroundLocationManager
    {
        public event EventHandler<LocationUpdatedEventArgs> LocationUpdated;
        private readonly string logTag = "LocationManager";

        /// <summary>
        /// Stays null when Play Services are missing at construction, and the same availability
        /// check guards both methods that use it.
        /// </summary>
        private FusedLocationProviderClient _locationClient;

        public LocationManager()
        {
            if (!MainActivity.ArePlayServicesAvailable())
                return;
                
            _locationClient = LocationServices.GetFusedLocationProviderClient(Platform.CurrentActivity);
        }

        public void StartLocationUpdates()
        {
            if (!MainActivity.ArePlayServicesAvailable())
                return;
            Log.Debug(logTag, "StartLocationUpdatees");

            // An interval of 1800000 ms is 30 minutes and a fastest interval of 900000 ms is 15
            // minutes, and 200000/5 gives a smallest displacement of 40000 metres.
            LocationRequest locationRequest = new LocationRequest()
                .SetPriority(LocationRequest.PriorityBalancedPowerAccuracy)
                .SetInterval(1800000)
                .SetFastestInterval(900000)
                .SetSmallestDisplacement(200000.0f/5.0f);
            MainActivity.StartService();
            _locationClient.RequestLocationUpdatesAsync(locationRequest,GetPendingIntent());
        }

        public void StopLocationUpdates()
        {
            if (!MainActivity.ArePlayServicesAvailable())
                return;
            Log.Debug(logTag, "StopLocationService");
            MainActivity.StopService();
            _locationClient.RemoveLocationUpdatesAsync(GetPendingIntent());
        }
        
        /// <summary>
        /// Request code 0 and the fixed action make every call build a matching PendingIntent, so
        /// Stop removes what Start registered. Mutable lets the provider attach results.
        /// </summary>
        PendingIntent GetPendingIntent()
        {
            var intent = new Intent(Platform.CurrentActivity, typeof(LocationUpdateBroadcastReceiver));
            intent.SetAction(LocationUpdateBroadcastReceiver.ActionProcessUpdate);
            return PendingIntent.GetBroadcast(Platform.CurrentActivity, 0, intent, PendingIntentFlags.Mutable | PendingIntentFlags.UpdateCurrent);
        }

        public void LocationUpdateReceived(Position position)
        {
            LocationUpdated?.Invoke(null,new LocationUpdatedEventArgs(position));
        }
    }
}
