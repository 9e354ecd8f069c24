/*
 * Keeps geofences around the user's current position up to date while background location tracking
 * is on. ToggleGeoFences starts or stops the background location manager. Each LocationUpdated
 * event it raises rechecks the always-on location permission and, when granted, rebuilds the
 * monitored regions from the nearest locations returned by the location service. Two flags,
 * BackgroundLocationIsStarted and WaitingForGpsOn, hold the current state and decide whether a
 * toggle call does anything. A reminder popup about the nearby-offers setting is limited to once a
 * day by a timestamp kept in Preferences.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Talsafen.Helpers;
using Talsafen.Extensions;

using Plugin.Geofence;
using Xamarin.Forms.Maps;
using Prism.Navigation;
using Xamarin.Essentials;
using Prism.Services;
using Talsafen.Models;

namespace Talsafen.Services
{
    public class GeofencingService : IGeofencingService
    {
        private readonly IGeofence _geofence;
        private readonly ILocationService _locationService;
        private readonly IBackgroundLocationManager _backgroundLocationManager;
        private readonly IPageDialogService _pageDialogService;
        private readonly IPlatformService _platformService;
        private readonly INavigationService _navigationService;

        /// <summary>
        /// Shared by every permission check and GPS read in this class, so geofencing always works
        /// with the always-on location permission.
        /// </summary>
        static Permissions.BasePermission _geoPermission = new Permissions.LocationAlways();

        public GeofencingService(
            IPlatformService platformService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IGeofence geofence,
            ILocationService locationService,
            IBackgroundLocationManager backgroundLocationManager)
        {
            _geofence = geofence;
            _locationService = locationService;
            _backgroundLocationManager = backgroundLocationManager;
            _pageDialogService = pageDialogService;
            _platformService = platformService;
            _navigationService = navigationService;

            // Each background update rebuilds the geofences around the new fix, but only while
            // always-on permission still holds. WaitingForGpsOn is cleared on every update,
            // whether or not the rebuild ran, so after that a repeated ToggleGeoFences(true) takes
            // the early return.
            _backgroundLocationManager.LocationUpdated += async (sender, e) =>
            {
                if (await _locationService.CheckGpsPermission(_geoPermission) == ResponseStatus.Ok)
                {
                    await  UpdateGeofences(new Position(e.Location.Latitude, e.Location.Longitude));
                }
                WaitingForGpsOn = false;
            };

            //first session, set earlier day to trigger ASAP
            doNotEdit_LastReminderNotifyOffers = Preferences.Get(PreferencesKey.LAST_REMINDER_NOTIFY_OFFERS, DateTime.MinValue);


        }

        /// <summary>
        /// Set by a start in ToggleGeoFences and cleared only by its stop branch, not by a
        /// permission loss seen in the update handler.
        /// </summary>
        public bool BackgroundLocationIsStarted { get; private set; }
        /// <summary>
        /// True when tracking was started while GPS was off (status NoGps). While it is set,
        /// ToggleGeoFences skips its early return, so the same request can be repeated.
        /// </summary>
        public bool WaitingForGpsOn { get; private set; }


        /// <summary>
        /// locationResponse may carry a position already read by the caller; when it is null, the
        /// position is read here.
        /// </summary>
        public async System.Threading.Tasks.Task ToggleGeoFences(bool on, ResponseObj<Position> locationResponse)
        {

            // Example: started=true, waiting=false, on=true returns at once; with waiting=true the
            // call runs again.
            if (on == BackgroundLocationIsStarted && !WaitingForGpsOn)
            {
                return;
            }

            // Geofencing stays on only while notifications are enabled, so a request to turn on
            // falls through to the stop branch.
            if (on && !_platformService.IsNotificationEnabled())
            {
                on = false;
            }


            if (on) //try starting services
            {
                try
                {
                    if (locationResponse == null)
                    {
                        // With LocationAlways, TryGetGpsPosition only checks the status and reads
                        // a position; it shows a permission prompt only for LocationWhenInUse.
                        locationResponse = await _locationService.TryGetGpsPosition(_geoPermission);
                    }

                    // Any status other than NoGpsPermissions, including NoGps, starts updates.
                    // Without permission nothing changes and both flags keep their values.
                    if(locationResponse.Status != ResponseStatus.NoGpsPermissions)
                    {
                        //handle notif permission async, doesn't affect geofencing unless it turns notif off which calls this again
                        _backgroundLocationManager.StartLocationUpdates();
                        BackgroundLocationIsStarted = true;

                        //if gps is off, do below after it's back
                        WaitingForGpsOn = locationResponse.Status == ResponseStatus.NoGps;

                        // Writing the persisted timestamp pushes the next reminder popup at least
                        // a day out.
                        LastReminderNotifyOffers = DateTime.Now;
                    }

                }
                catch (Exception e)
                {
                    //should be no real way to get here, got allways permission or it can't be turned on
                    await _pageDialogService.DisplayAlertAsync("Unable to turn on geofencing.", e.Message, Resx.Strings.GlobalOkButton);
                }
            }
            else
            {
                // Stopping clears both flags and drops every monitored region.
                _backgroundLocationManager.StopLocationUpdates();
                BackgroundLocationIsStarted = false;
                WaitingForGpsOn = false;
                if (_geofence.IsMonitoring)
                {
                    _geofence.StopMonitoringAllRegions();
                }
            }

        }

        /// <summary>
        /// Replaces all monitored regions with up to 100 circles around the locations nearest to
        /// userLocation. Any exception ends the rebuild quietly, and regions stopped before it stay
        /// stopped.
        /// </summary>
        private async System.Threading.Tasks.Task UpdateGeofences(Position userLocation)
        {
            try
            {
                if (_geofence.IsMonitoring)
                {
                    _geofence.StopMonitoringAllRegions();
                }
                // Only the bounding box of this 50-mile span is passed to the location query.
                var netRegion = MapSpan.FromCenterAndRadius(userLocation, Distance.FromMiles(50));
                var locations = await _locationService.GetLocations(netRegion.GetBoundingBox());//get all locations


                // Writes each distance onto the location objects themselves, which are the same
                // objects GetLocations keeps cached.
                locations.ForEach(location => location.Distance = userLocation.DistanceTo(new Position(location.Latitude, location.Longitude)));

                var atCurrentLocation = new List<GeofenceCircularRegion>();

                // Nearest first, capped at 100: with 250 locations in the box, only the closest
                // 100 become regions.
                foreach (var location in locations.OrderBy(l=>l.Distance).Take(100))
                {
                    // The region identifier is the location's CustomerId, so two locations sharing
                    // a CustomerId give regions with the same identifier.
                    var region = new GeofenceCircularRegion(
                        location.CustomerId, location.Latitude, location.Longitude, 100,
                        true, true, false, true, true, true, true, true
                        );
                    region.ShowNotification = false;
                    atCurrentLocation.Add(region);
                }
                // With an empty box nothing is monitored, since every region was already stopped
                // above.
                if (atCurrentLocation.Any())
                {
                    _geofence.StartMonitoring(atCurrentLocation);
                }
                    
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Every assignment goes straight to Preferences, so the once-a-day limit survives app
        /// restarts.
        /// </summary>
        public DateTime LastReminderNotifyOffers
        {
            get => doNotEdit_LastReminderNotifyOffers;
            set {
                doNotEdit_LastReminderNotifyOffers = value;
                Preferences.Set(PreferencesKey.LAST_REMINDER_NOTIFY_OFFERS, doNotEdit_LastReminderNotifyOffers);
            }
        }
        /// <summary>
        /// Loaded in the constructor with DateTime.MinValue as the default, which lets the first
        /// reminder check pass at once. Assign it only through the property, or the value won't be
        /// persisted.
        /// </summary>
        DateTime doNotEdit_LastReminderNotifyOffers;



        //if user has notify on in profile, but takes forground premission, then pressses home/closes instead of clicking, it keeps prefrence on without asking again
        //so need this
        public void ShowPermissionsReminderForNotifyNearbyOffers()
        {
            var now = DateTime.Now;
            // With the last reminder 20 hours ago, elapsedDays is about 0.83 and nothing happens;
            // at 25 hours it is about 1.04 and the popup shows.
            var elapsedDays = (now - LastReminderNotifyOffers).TotalDays;
            if (elapsedDays < 1)
            {
                return;
            }

            _navigationService
                .ShowPopup(
                "Reminder", 
                "'"+Resx.Strings.PersonalInfoNotifyNearbyOffersOptIn+"' is enabled, but inactive. \nPlease go to 'Profile' to activate or disable it.", 
                "Go to 'Profile'",
                async (_) => {
                    // Closes the popup first, then opens the profile page.
                    await _navigationService.GoBackAsync();
                    await _navigationService.NavigateAsync("profile");
                },
                Resx.Strings.GlobalCancelButton
                );

            // Recorded when the popup is shown, not when the user answers, so dismissing it also
            // uses up the day.
            LastReminderNotifyOffers = now;
        }

    }
}
