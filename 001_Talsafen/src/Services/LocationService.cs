/*
 * Handles location permissions, GPS reads and the list of map locations fetched from the API. A
 * default bounding box, which settings can override edge by edge, sets the area for a one-time
 * bulk fetch of locations. That list is kept in memory and filtered by box on each GetLocations
 * call. TryGetGpsPosition checks permission through CheckGpsPermission, asking for it only for
 * LocationWhenInUse, and returns a position with a status of Ok, NoGps or NoGpsPermissions.
 * Show_GpsWarning turns a failed status into a popup. The last map region lives in a static
 * property and is stored as JSON in Preferences, so it is restored at startup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talsafen.Api;
using Talsafen.Models;
using Prism.Services;
using Prism.Navigation;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Globalization;
using System.Threading.Tasks;
using Talsafen.Helpers;
using Xamarin.Forms.Maps;
using Talsafen.Resx;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Talsafen.ViewModels;
using Talsafen.Extensions;

namespace Talsafen.Services
{
    public class LocationService : ILocationService
    {
        IKickbackApi _api;
        IGeolocation _geolocation;
        INavigationService _navigationService;
        IPageDialogService _dialogService;

        /// <summary>
        /// The constructor may replace each edge of this default box on its own. GetLocations
        /// compares its bounds with this same property to skip filtering.
        /// </summary>
        public BoundingBox BOUNDS_ALL { get; } = new BoundingBox()
            {
                NorthernLatitude = 49.382808,
                SouthernLatitude = 24.521208,
                WesternLongitude = -124.736342,
                EasternLongitude = -66.945392
            };


        /// <summary>
        /// The last fix read from the device, reused by TryGetGpsPosition for up to 4 seconds. It
        /// may hold null after a read that returned nothing.
        /// </summary>
        public Location LastGpsPosition { get; set; } = null;
        private DateTime _lastGetLocation = DateTime.MinValue;

        /// <summary>
        /// Static, so all instances share one region. The constructor restores it straight into
        /// this field without writing it back to Preferences.
        /// </summary>
        private static MapSpan _lastMapRegion = null;

        public static MapSpan LastMapRegion
        {
            get => _lastMapRegion;
            set
            {
                // Null and equal values are ignored, so this setter can't clear the stored region.
                // Each real change is serialized under "LastMapRegion".
                if (_lastMapRegion != value)
                {
                    if (value != null)
                    {
                        _lastMapRegion = value;
                        Preferences.Set("LastMapRegion", JsonConvert.SerializeObject(_lastMapRegion));
                    }
                }
            }
        }

        /// <summary>
        /// Company filter for the bulk location query; -1 when the setting is not an integer.
        /// </summary>
        int _companyId;

        public LocationService(
            INavigationService navigationService,
            IKickbackApi api,
            IPageDialogService dialogService,
            IPermissions permissions,
            IGeolocation geolocation)
        {

            _api = api;
            _geolocation = geolocation;

            _navigationService = navigationService;
            _dialogService = dialogService;

            // Settings may give four comma-separated numbers in the order north, south, east,
            // west, with east before west. Each entry is parsed on its own with invariant culture,
            // so "49.4,24.5,x,-124.7" replaces north, south and west and keeps the default east.
            // Any count other than four is ignored.
            var region = Resx.Settings.DefaultLocationBox?.Split(',');

            if (region?.Length == 4)
            {

                if (float.TryParse(region[0]?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float north))
                {
                    BOUNDS_ALL.NorthernLatitude = north;
                }
                if (float.TryParse(region[1]?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float south))
                {
                    BOUNDS_ALL.SouthernLatitude = south;
                }
                if (float.TryParse(region[2]?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float east))
                {
                    BOUNDS_ALL.EasternLongitude = east;
                }
                if (float.TryParse(region[3]?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float west))
                {
                    BOUNDS_ALL.WesternLongitude = west;
                }
            }
           

            // Restores a region saved by the LastMapRegion setter. With nothing saved, the whole
            // default box becomes the starting region.
            var lastMapRegion = Preferences.Get("LastMapRegion", "");

            if (lastMapRegion != "")
            {
                _lastMapRegion = JsonConvert.DeserializeObject<MapSpan>(lastMapRegion);
            }
            else
            {
                _lastMapRegion = BOUNDS_ALL.GetMapSpan();
            }

            if (!int.TryParse(Resx.Settings.CompanyId, out _companyId))
            {
                _companyId = -1;//default
            }
        }

        /// <summary>
        /// Returns the device position with Ok, or a default position with NoGps or
        /// NoGpsPermissions. Only a LocationWhenInUse permission is requested here; other
        /// permission types are only checked.
        /// </summary>
        public async Task<ResponseObj<Position>> TryGetGpsPosition<T>(T permission) where T : Permissions.BasePermission
        {
            try
            {
                var gpsStatus = await CheckGpsPermission(permission);
                if (permission is Permissions.LocationWhenInUse && gpsStatus == ResponseStatus.NoGpsPermissions)
                {
                    //iOS throws a runtime exception when asking multiple times for location services
                    //if notif off and geofencing on, this will be called twice when taking exception one
                    //timeout if no exception

                    var st = Stopwatch.StartNew();
                    await permission.RequestAsync();
                    // If the request returns within 1000 ms, the status is not checked again and
                    // stays NoGpsPermissions. Only a slower request is followed by a second check.
                    if (st.ElapsedMilliseconds > 1000)
                    {
                        gpsStatus = CheckGpsPermission(permission).Result;
                    }
                }

                //android gets LocationServicesDisabledException

                //location permissions must always be granted
                if (gpsStatus != ResponseStatus.Ok)
                {
                    // The default position paired with a failed status carries no location.
                    return new ResponseObj<Position>(default(Position), gpsStatus);
                }
                else
                {
                    var now = DateTime.Now;

                    Location location = null;

                    // Example: a read at 0 s queries the device, one at 3 s reuses that fix, and
                    // one at 5 s queries again.
                    if (LastGpsPosition != null && (now - _lastGetLocation).TotalSeconds < 4)
                    {
                        //not sure, but seems like some devices dont like to retrive location often
                        location = LastGpsPosition;
                    }
                    else
                    {
                        // Default accuracy with a 2-second timeout. The time is stored even when
                        // the result is null, but the null check above means a null fix is never
                        // reused.
                        location = await _geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Default, new TimeSpan(0, 0, 0, 2)));
                        LastGpsPosition = location;
                        _lastGetLocation = now;
                    }



                    if (location != null)
                    {
                        var position = new Position(location.Latitude, location.Longitude);
                        return new ResponseObj<Position>(position, ResponseStatus.Ok);
                    }
                    else
                    {
                        //unexpected, but happens if another app locks GPS
                        await _dialogService.DisplayAlertAsync("Unexpected GPS error", "GetLocationAsync() did not fail, but returned null. Please restart the app or possibly phone if this persists.", "OK");
                        // After the alert, a null fix is reported as NoGpsPermissions, so callers
                        // handle it the same way as a permission problem.
                        return new ResponseObj<Position>(default(Position), ResponseStatus.NoGpsPermissions);
                    }
                }
            }
            catch (FeatureNotEnabledException)
            {
                //GPS is off
                return new ResponseObj<Position>(default(Position), ResponseStatus.NoGps);
            }
            catch (Exception)
            {
                //this will likely never happen here
                return new ResponseObj<Position>(default(Position), ResponseStatus.NoGpsPermissions);
            }

        }

        /// <summary>
        /// Filled by the first successful GetLocations call and kept for the life of this service.
        /// </summary>
        List<ILocation> _allLocations;

        /// <summary>
        /// Loads every location in BOUNDS_ALL once (limit 10000), then answers every call from
        /// memory.
        /// </summary>
        public async Task<List<ILocation>> GetLocations(BoundingBox bounds)
        {
            //used by map, im going to pull all locations from API and cache them in memory
            //practically, there wont be that many, like <10000, and im expecting peak memory to be around 2MB

            if (_allLocations == null)
            {
                GetLocationsInBoxResponse result = await _api.GetLocationsInBox(BOUNDS_ALL, _companyId, limit: 10000);
                
                // An empty API answer returns an empty list without filling the cache, so the next
                // call asks the API again.
                if (result?.D?.Results == null)
                {
                    return new List<ILocation>();
                }
                _allLocations = result?.D?.Results?.ToList();

                // Drops locations that can't be opened, have a zero latitude or longitude, or have
                // a negative StudentCount. This happens once, at load time.
                _allLocations.RemoveAll(l => (l.CanOpenLocation == false || l.Longitude == 0 || l.Latitude == 0) || l.StudentCount <0);//remove offers that cannot be opened, null locations
            }

            //return locations inside bounds
            if(bounds == BOUNDS_ALL)
            {
                // Returns the cached list itself, so changes to it or to its items stay in the
                // cache.
                return _allLocations;
            }
            else
            {
                // All four edges are inclusive, so a location exactly on the northern edge is
                // returned.
                return _allLocations.Where(l => l.Latitude <= bounds.NorthernLatitude
                  && l.Latitude >= bounds.SouthernLatitude
                  && l.Longitude >= bounds.WesternLongitude
                  && l.Longitude <= bounds.EasternLongitude
                  ).ToList();
            }
        }

        public async Task<List<ILocation>> GetLocationsForOffer(BoundingBox bounds, Offer offer, string cardNumber)
        {
            // Not cached: each call queries the API, and a null response or null data gives an
            // empty list.
            GetLocationsForOffersResponse response = await _api.GetLocationsForOfferInBox(cardNumber, offer.TriggerId, bounds);
            return response?.Data?.ToList<ILocation>() ?? new List<ILocation>();
        }

        public async Task<ResponseStatus> CheckGpsPermission<T>(T permission) where T : Permissions.BasePermission
        {
            // Disabled gives NoGps and Granted gives Ok. Restricted gives Ok only for
            // LocationWhenInUse; for LocationAlways it gives NoGpsPermissions, as does any other
            // status.
            var status = await permission.CheckStatusAsync();
            if (status == PermissionStatus.Disabled)
            {
                return ResponseStatus.NoGps;
            }
            else if (status == PermissionStatus.Granted || (permission is Permissions.LocationWhenInUse && status == PermissionStatus.Restricted)) //service is on but we're taking no action
            {
                return ResponseStatus.Ok;
            }
            else
            {
                return ResponseStatus.NoGpsPermissions;
            }
        }


        /// <summary>
        /// The default wording asks the user to turn GPS on. A NoGpsPermissions status switches it
        /// to a permissions prompt whose button opens the app's settings page. When
        /// additionalAction is given, it runs after the settings button, the cancel button or a tap
        /// outside the popup.
        /// </summary>
        public void Show_GpsWarning(ResponseObj<Position> locationResponse, Permissions.BasePermission permission, string msg, Action additionalAction=null)
        {
                    var args = new PopUpArgs
                    {
                        Title = "Please turn on GPS.",
                        Message = msg,
                        SubmitText = Resx.Strings.GlobalOkButton,
                    };


                    if (locationResponse.Status == ResponseStatus.NoGpsPermissions)
                    {
                        //if was always location, different title
                        args.Title = permission is Permissions.LocationAlways ? Resx.Strings.GeofencePermissionRequestTitle : "Please allow \n'Location' permissions.";
                        args.SubmitText = "Set Permissions";
                        args.SubmitCommand = new Xamarin.Forms.Command<object>(a =>
                        {
                            // Closes the popup, then opens the system settings page for this app.
                            a = _navigationService.GoBackAsync();
                            AppInfo.ShowSettingsUI();

                            additionalAction?.Invoke();
                        });
                        args.CancelText = Resx.Strings.GlobalCancelButton;
                    }

            // Without additionalAction no cancel or background command is set here, and CancelText
            // is set only in the permission case.
            if(additionalAction != null)
            {
                args.CancelCommand = new Xamarin.Forms.Command<object>(a =>
                {
                    a = _navigationService.GoBackAsync();
                    additionalAction?.Invoke();
                });
                // Tapping outside the popup does the same as Cancel.
                args.BackgroundClickedCommand = args.CancelCommand;
            }

            _navigationService.ShowPopup(args);
        }
    }
}
