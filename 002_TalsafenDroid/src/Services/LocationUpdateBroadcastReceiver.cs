/*
 * Handles the broadcasts that the fused location provider sends for LocationManager's
 * PendingIntent. It pulls the latest fix out of the intent and forwards its latitude and longitude
 * to the LocationManager that the Prism container resolves.
 */
using System;
using Acr.UserDialogs.Infrastructure;
using Android.App;
using Android.Content;
using Android.Gms.Location;
using Android.Locations;
using Talsafen.Services;
using Plugin.Geolocator.Abstractions;
using Prism.DryIoc;
using Prism.Ioc;

namespace Talsafen.Droid.Services 
{
    [BroadcastReceiver(Exported = false)]
    [IntentFilter(new[] { ActionProcessUpdate })]
    public class LocationUpdateBroadcastReceiver : BroadcastReceiver
    {
        public const string ActionProcessUpdate = "Talsafen.Android.Talsafen.Droid.Services.action.PROCESS_UPDATES";
        private const string Tag = nameof(LocationUpdateBroadcastReceiver);

        public override void OnReceive(Context context, Intent intent)
        {
            Log.Debug("OnReceive", Tag);

            if (intent == null) return;

            string action = intent.Action;
            if (ActionProcessUpdate != action) return;

            // ExtractResult returns null when the intent carries no location result.
            LocationResult result = LocationResult.ExtractResult(intent);

            if (result == null) return;

            Log.Debug("Result was not null", Tag);

            Location location = result.LastLocation;

            // A null at any step drops the fix without notice, and so does a registered service
            // that is not a LocationManager.
            if (location == null) return;
            
            ((Xamarin.Forms.Application.Current as PrismApplication)?.Container?.Resolve<IBackgroundLocationManager>() as LocationManager)?.LocationUpdateReceived(new Position(location.Latitude, location.Longitude));
        }
    }
}
