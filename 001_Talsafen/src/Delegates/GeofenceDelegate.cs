/*
 * Listens for geofence events. On entry into a region, it asks the server to send an offer
 * notification for that region, using the current user's card number and push token. Every other
 * listener callback is empty.
 */
using Talsafen.Api;
using Talsafen.Services;
using Plugin.Geofence;
using Prism.Ioc;
using System;
using Xamarin.Forms;

namespace Talsafen.Delegates
{
    public class GeofenceDelegate : IGeofenceListener
    {
        private readonly string _category = "[GeofenceDelegate]";

        public void OnAppStarted()
        {
        }

        public void OnError(string error)
        {
        }

        public void OnLocationChanged(GeofenceLocation location)
        {
        }

        public void OnMonitoringStarted(string identifier)

        {
        }

        public void OnMonitoringStopped()
        {
        }

        public void OnMonitoringStopped(string identifier)
        {
        }

        /// <summary>
        /// Being async void, this method gives the plugin nothing to await, so any failure of the
        /// awaited server call is not seen by the caller.
        /// </summary>
        public async void OnRegionStateChanged(GeofenceResult result)
        {
            if ( result.Transition != GeofenceTransition.Entered)
                return;
            // The API and user service are resolved from the app container on each event instead
            // of being held by the listener.
            var api  = App.Current.Container.Resolve<IKickbackApi>();

            var userService = App.Current.Container.Resolve<IUserService>();


            // The server call is skipped when either value is blank, so no notification is
            // requested for a user missing a card number or token.
            if ( string.IsNullOrWhiteSpace(userService.CardNumber)  ||  string.IsNullOrWhiteSpace(userService.FirebaseToken) )
                return;

            //notify server of geofence alert here;
            await api.SendOfferNotification( userService.CardNumber, result.RegionId, userService.FirebaseToken);
        }
    }
}
