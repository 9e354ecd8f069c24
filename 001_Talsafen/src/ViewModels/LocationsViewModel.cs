/*
 * Drives a map page of locations. It centres the map from a GPS fix or a geocoded search, then
 * loads the locations inside the visible region: all of them, or only those for an offer passed in
 * navigation. Each location gets a formatted address and a GPS distance, and is mirrored as a map
 * pin. Setting VisibleRegion stores the span in LocationService.LastMapRegion and broadcasts
 * "Update Map", while spans coming back from the map reach UpdateLocationsCommand, which loads
 * locations for them. Replacing Locations keeps the prior selection by SiteId and diffs Pins by
 * position. OnIsActive starts the flow by centring on the user, and UpdateLocations returns at
 * once while the page is inactive.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Talsafen.Extensions;
using Talsafen.Models;
using Talsafen.Models.Bybe;
using Talsafen.Resx;
using Talsafen.Services;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace Talsafen.ViewModels
{
    public class LocationsViewModel : ViewModelBase
    {
        IUserService _userService;
        ILocationService _locationService;
        IGeocoding _geocoding;
        IPermissions _permissions;
        IUserDialogs _userDialogs;

        /// <summary>
        /// One permission object shared by all instances; it is passed both to TryGetGpsPosition
        /// and to Show_GpsWarning, so the warning names the same permission that was requested.
        /// </summary>
        static Permissions.BasePermission _requiredPermission = new Permissions.LocationWhenInUse();

        string _locationSearch;
        public string LocationSearch
        {
            get => _locationSearch;
            set
            {
                if(String.Equals( _locationSearch, value ,StringComparison.Ordinal)) return;

                _locationSearch = value;

                OnPropertyChanged();
            }
        }

        MapSpan _visibleRegion;
        public MapSpan VisibleRegion
        {
            get => _visibleRegion;
            set
            {
                if (_visibleRegion == value)
                    return;

                // Recording the span here lets UpdateSpanAsync restore the last viewed region when
                // a GPS fix fails.
                LocationService.LastMapRegion = value;

                SetProperty(ref _visibleRegion, value);
                // Sent after SetProperty, so the message carries the value _visibleRegion now
                // holds.
                MessagingCenter.Send(this, "Update Map", _visibleRegion);
            }
        }

        Command<MapSpan> _updateLocationsCommand;
        public Command<MapSpan> UpdateLocationsCommand
        {
            get => _updateLocationsCommand;
            set
            {
                if (Object.Equals(_updateLocationsCommand, value)) return;

                _updateLocationsCommand = value;

                OnPropertyChanged();
            }
        }
        DelegateCommand _searchCommand;
        public DelegateCommand SearchCommand
        {
            get => _searchCommand;
            private set
            {
                if (Object.Equals(_searchCommand, value)) return;

                _searchCommand = value;

                OnPropertyChanged();
            }
        }

        DelegateCommand _locateMeCommand;
        public DelegateCommand LocateMeCommand
        {
            get => _locateMeCommand;
            set
            {
                if (Object.Equals(_locateMeCommand, value)) return;

                _locateMeCommand = value;

                OnPropertyChanged();
            }
        }

        DelegateCommand _itemSelectedCommand;
        public DelegateCommand ItemSelectedCommand
        {
            get => _itemSelectedCommand;
            set
            {
                if (Object.Equals(_itemSelectedCommand, value)) return;

                _itemSelectedCommand = value;

                OnPropertyChanged();
            }
        }


        bool _showOfferDescription;
        public bool ShowOfferDescription
        {
            get => _showOfferDescription;
            set
            {
                if (_showOfferDescription == value) return;

                _showOfferDescription = value;

                OnPropertyChanged();
            }
        }

        IOffer offer;
        public IOffer Offer
        {
            get => offer;
            set
            {
                if (Object.Equals(offer, value)) return;

                SetProperty(ref offer, value);

                // The load task is started without being awaited, so ShowOfferDescription is set
                // before the locations arrive.
                UpdateLocations(VisibleRegion).ConfigureAwait(false);

                ShowOfferDescription = offer != null;
            }
        }

        Pin _selectedPin;
        public Pin SelectedPin
        {
            get => _selectedPin;
            set
            {
                if (_selectedPin == value) return;

                _selectedPin = value;

                OnPropertyChanged();
            }
        }

        private ObservableCollection<Pin> _pins = new ObservableCollection<Pin>();
        public ObservableCollection<Pin> Pins
        {
            get => _pins;
            set
            {
                if (Object.Equals(Pins, value)) return;

                _pins = value;

                OnPropertyChanged();

            }
        }

        ILocation _selectedLocation;
        public ILocation SelectedLocation
        {
            get => _selectedLocation;
            set
            {
                if (Object.Equals(_selectedLocation, value)) return;

                SetProperty( ref _selectedLocation, value );
            }
        }

        ObservableCollection<ILocation> _locations = new ObservableCollection<ILocation>();
        public ObservableCollection<ILocation> Locations
        {
            get => _locations;
            set
            {
                if (Object.Equals(Locations, value)) return;

                // The selection is captured before the swap so the same site can be re-selected
                // from the new instances; if the site is absent, SelectedLocation keeps the old
                // object.
                var currentSelectedLocation = SelectedLocation;

                SetProperty( ref _locations, value );

                if (currentSelectedLocation != null)
                {
                    var selectedLocation = _locations?.FirstOrDefault(x => x.SiteId == currentSelectedLocation.SiteId);
                    if (selectedLocation != null)
                        SelectedLocation = selectedLocation;
                }

                
                // Runs on every replacement, including null, which clears all pins.
                UpdatePins();
            }
        }


        /// <summary>
        /// One toast config is reused; its Message is overwritten per search with the search text
        /// substituted.
        /// </summary>
        ToastConfig _noLocation = new ToastConfig(Strings.LocationsNotFound)
        {
            Duration = TimeSpan.FromSeconds(3),
            Position = ToastPosition.Bottom,
            BackgroundColor = System.Drawing.Color.White,
            MessageTextColor = System.Drawing.Color.Black,
            Icon = @"icon_trx_error"
        };

        public LocationsViewModel(IUserDialogs userDialogs, INavigationService navigationService, IPageDialogService pageDialogService, IDeviceService deviceService, IUserService userService, IAnalyticsService analyticsService, ILocationService locationService, IGeolocation geolocation, IGeocoding geocoding, IPermissions permissions)
            : base(navigationService, pageDialogService, deviceService, analyticsService)
        {
            _userService = userService;
            _locationService = locationService;
            _geocoding = geocoding;
            _permissions = permissions;
            _userDialogs = userDialogs;

            SearchCommand = new DelegateCommand(async () =>  await UpdateSpanAsync(LocationSearch));
            LocateMeCommand = new DelegateCommand(async () => await UpdateSpanAsync());
            UpdateLocationsCommand = new Command<MapSpan>(async (span) =>
            {
                // Null spans and the span already held are skipped, so a region equal to the
                // current one does not start another fetch.
                if (span != null && span != _visibleRegion)
                {
                    VisibleRegion = span;
                    await UpdateLocations(span);
                }
            });
            ItemSelectedCommand = new DelegateCommand(() =>
            {
                // Pins are matched to the selected location by exact coordinate equality; with no
                // pin at those coordinates, SelectedPin stays unchanged.
                var thisPin = Pins.FirstOrDefault(p => p.Position.Latitude == SelectedLocation.Latitude && p.Position.Longitude == SelectedLocation.Longitude);
                if (thisPin == null)
                    return;

                SelectedPin = thisPin;
            });
        }

        internal async Task UpdateLocations(MapSpan region = null)
        {
            if (!IsActive)
                return;

            if (region != null)
                VisibleRegion = region;

            var locations = new List<ILocation>();

            // With no offer, every location in the region's bounding box is fetched. With an
            // offer, locations load only when a region was passed. For example, with an Offer set,
            // UpdateLocations() without an argument leaves the list empty, so Locations and all
            // pins are cleared.
            if(Offer == null)
                locations = await _locationService.GetLocations(VisibleRegion.GetBoundingBox());
            else if (region != null)
            {
                // A BybeOffer carries its own locations and ignores the region; other offers are
                // queried by bounding box together with the user's card number.
                if (Offer is BybeOffer)
                {
                    locations = Offer.OfferLocations.ToList();
                }
                else
                    locations = await _locationService.GetLocationsForOffer(VisibleRegion.GetBoundingBox(), Offer as Offer, _userService.CardNumber);
            }

            foreach (var location in locations)
            {
                // Builds three lines: the formatted phone, the street, and "City, State
                // PostalCode". PinSelected later matches pins against this text.
                location.FullAddress = $"{FormatPhoneNumber(location.Phone)}\n{location.Address}\n{location.City}, {location.State} {location.PostalCode}";
                // Without a GPS fix, Distance keeps whatever value the location already holds, and
                // that value drives the ordering below.
                if (_locationService.LastGpsPosition != null)
                    location.Distance = _locationService.LastGpsPosition.CalculateDistance(location.Latitude, location.Longitude, DistanceUnits.Miles);
            }

            // Sorted nearest first and assigned as a new collection, so the Locations setter
            // re-selects and updates the pins.
            Locations = new ObservableCollection< ILocation >( locations.OrderBy(l=>l.Distance) );
        }

        async Task UpdateSpanAsync(string searchText = null)
        {
            try
            {
                Location loc = null;

                // if no search text, do GPS location
                if (String.IsNullOrWhiteSpace(searchText))
                {
                    // With no search text, the map centres on the device's GPS position.
                    var gpsResult = await _locationService.TryGetGpsPosition( _requiredPermission );
                    if (gpsResult.Succeeded)
                    {
                        loc = new Location(gpsResult.Data.Latitude, gpsResult.Data.Longitude);
                    }
                    else
                    {
                        // On failure, the user is warned, and the map falls back to the last
                        // recorded region or, failing that, to the whole BOUNDS_ALL area.
                        _locationService.Show_GpsWarning(gpsResult, _requiredPermission, "Required to find your location on map.");

                        if (LocationService.LastMapRegion != null)
                        {
                            VisibleRegion = LocationService.LastMapRegion;
                        }
                        else
                        {
                            VisibleRegion = _locationService.BOUNDS_ALL.GetMapSpan();
                        }
                        return;
                    }
                }
                else
                {
                    try
                    {
                        var positions = await _geocoding.GetLocationsAsync(searchText);
                        // Only the first geocoding match is used.
                        loc = positions?.FirstOrDefault();
                    }

                    catch
                    {
                        // GetLocationsAsync throws exception if the search string doesn't return a location.
                    }


                    // A search that finds nothing, or throws, shows a toast naming the search text
                    // and zooms out to the whole bounds.
                    if (loc == null)
                    {
                        _noLocation.Message = Strings.LocationsNotFound.Replace("{searchText}", searchText);
                        _userDialogs.Toast(_noLocation);

                        VisibleRegion = _locationService.BOUNDS_ALL.GetMapSpan();

                        return;
                    }
                }

                // A successful fix or search result is shown as a 5-mile radius around that point.
                VisibleRegion =
                    MapSpan.FromCenterAndRadius(new Position(loc.Latitude, loc.Longitude), Distance.FromMiles(5));

                loc = null;
            }
            catch (Exception e)
            {
                // Any other exception also falls back to the whole bounds.
                VisibleRegion = _locationService.BOUNDS_ALL.GetMapSpan();
            }
        }

        public override void OnNavigatedTo( INavigationParameters parameters )
        {
            base.OnNavigatedTo( parameters );

            // An offer passed under the "offer" key goes through the Offer setter, which reloads
            // locations and shows the offer description.
            if (parameters.TryGetValue( "offer", out IOffer offer ))
            {
                Offer = offer;
            }
        }

        internal override async void OnIsActive()
        {
            base.OnIsActive();

            // While the page is active, Android pans the window for the soft keyboard;
            // OnIsNotActive restores Resize mode.
            Xamarin.Forms.Application.Current.On<Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Pan);

            AnalyticsService.TrackScreen( "Locations Page", "LocationsPage.xaml");

            // Every activation re-centres the map on the user's position.
            await UpdateSpanAsync();
        }

        protected override void OnIsNotActive()
        {
            base.OnIsNotActive();

            Xamarin.Forms.Application.Current.On<Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
        }

        private void UpdatePins()
        {
            if (Locations == null)
            {
                Pins.Clear();
                return;
            }

            // This query is deferred: every enumeration creates fresh Pin objects, and the
            // instances added below are the ones materialised by that ToList.
            var updatedPins = Locations.Select(l => new Pin()
            {
                Label = l.Name,
                Position = new Position(l.Latitude, l.Longitude),
                Type = PinType.SearchResult,
                Address = l.FullAddress
            });

            // Pins are compared by Position only. For old pins at A and B and new locations at B
            // and C, A is removed, C is added, and B's existing pin is kept with its old label and
            // address.
            foreach (var p in Pins.Where(p => !updatedPins.Any(p2 => p2.Position.Equals(p.Position))).ToList())
            {
                // The handler is detached before removal so removed pins no longer update
                // SelectedLocation.
                p.MarkerClicked -= PinSelected;
                Pins.Remove(p);
            }

            foreach (var p in updatedPins.Where(p => !Pins.Any(p2 => p2.Position.Equals(p.Position))).ToList())
            {
                p.MarkerClicked += PinSelected;
                Pins.Add(p);
            }
        }

        private void PinSelected(object sender, PinClickedEventArgs e)
        {
            if (!(sender is Pin pin)) return;

            // A location must match the pin's address, name and position; if none does,
            // SelectedLocation becomes null.
            var location = Locations.FirstOrDefault(l => 
                l.FullAddress == pin.Address && l.Name == pin.Label && pin.Position.Equals(new Position(l.Latitude, l.Longitude)));
            SelectedLocation = location;
        }

        /// <summary>
        /// Expects a non-null phone. Text that already has a hyphen is returned as is. Seven
        /// characters such as "5551234" become "555-1234". Ten characters such as "5551234567"
        /// become "555-1234567" after the first insert and "555-123-4567" after the second. Any
        /// other length is returned unchanged.
        /// </summary>
        private string FormatPhoneNumber(string phone)
        {
            if (phone.Contains("-"))
                return phone;

            if (phone.Length == 7)
                return phone.Insert(3, "-");

            if (phone.Length == 10)
                return phone.Insert(3, "-").Insert(7, "-");

            return phone;
        }
    }
}
