/*
 * Drives an offers list bound from XAML. Commands, activation and navigation all end in
 * UpdateOffers, which re-reads the member's opt-ins, may take a GPS fix to build a box of
 * SelectedRadius miles, has OffersService fetch, then filters the result into Offers. The list's
 * mode comes from ShowingClipped and ShowingRestrictedOffers, which callers set before calling
 * UpdateOffers. The _updating flag lets one update run at a time, and a switch of the restricted
 * mode during a run causes one more run. The selected radius lives in the resolved OffersService,
 * not in this class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Talsafen.Api;
using Talsafen.Helpers;
using Talsafen.Models;
using Talsafen.Resx;
using Talsafen.Services;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms.Maps;

namespace Talsafen.ViewModels
{
    /// <summary>
    /// An offers list: near the member, only the clipped ones, or only the age-restricted ones.
    /// </summary>
    public class OffersViewModel : ViewModelBase
    {
        /// <summary>
        /// The location-when-in-use permission asked for by every GPS request; static, so all
        /// instances share it.
        /// </summary>
        static readonly Permissions.BasePermission _requiredPermission = new Permissions.LocationWhenInUse();

        protected IKickbackApi Api { get; }
        protected IUserDialogs UserDialogs { get; }
        protected IUserService UserService { get; }
        protected IPreferences Preferences { get; }
        protected IDeepLinkService DeepLinkService { get; }
        protected ILocationService LocationService { get; }
        protected IOffersService OffersService { get; }

        bool _updating;

        public OffersViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IDeviceService deviceService,
            IKickbackApi api,
            IUserDialogs userDialogs,
            IUserService userService,
            IPreferences preferences,
            IGeolocation geolocation,
            IAnalyticsService analyticsService,
            IDeepLinkService deepLinkService,
            IPermissions permissions,
            ILocationService locationService)
            : base(navigationService, pageDialogService, deviceService, analyticsService)
        {
            Api = api;
            UserDialogs = userDialogs;
            UserService = userService;
            Preferences = preferences;
            DeepLinkService = deepLinkService;
            LocationService = locationService;
            // Resolved from the container rather than injected; it holds the selected radius and
            // does the fetching and filtering.
            OffersService = Prism.PrismApplicationBase.Current.Container.Resolve<IOffersService>();

            // Pull-to-refresh passes false, so IsRefreshing turns true for the run instead of
            // relying on a progress HUD.
            RefreshOffersCommand = new DelegateCommand(async () => await UpdateOffers(false));
            // Flips the clip state of the tapped offer through the service; the outcome is not
            // checked here.
            ClipOfferCommand = new DelegateCommand<IOffer>(offer => OffersService.TryFlipClip(offer));
        }

        public DelegateCommand RefreshOffersCommand { get; }

        public DelegateCommand<IOffer> ClipOfferCommand { get; }

        ObservableCollection<IOffer> _offers;
        public ObservableCollection<IOffer> Offers
        {
            get => _offers;
            set
            {
                // ShowOffers and ShowNoOffers are raised only when a different collection is
                // assigned; adding to or removing from the same collection does not raise them.
                if (SetProperty(ref _offers, value))
                {
                    RaisePropertyChanged(nameof(ShowOffers));
                    RaisePropertyChanged(nameof(ShowNoOffers));
                }
            }
        }

        /// <summary>
        /// A null Offers (not loaded yet) hides both: null gives false/false, an empty list
        /// false/true, three offers true/false.
        /// </summary>
        public bool ShowOffers => Offers?.Count > 0;
        public bool ShowNoOffers => Offers != null && Offers.Count == 0;

        bool _showingClipped;
        public bool ShowingClipped
        {
            get => _showingClipped;
            set => SetProperty(ref _showingClipped, value);
        }

        bool _showingRestrictedOffers;
        public bool ShowingRestrictedOffers
        {
            get => _showingRestrictedOffers;
            set => SetProperty(ref _showingRestrictedOffers, value);
        }

        bool _alcoholOptedIn;
        public bool AlcoholOptedIn
        {
            get => _alcoholOptedIn;
            set
            {
                // RestrictedButtonVisible is computed from both opt-ins, so a change to either
                // raises it.
                if (SetProperty(ref _alcoholOptedIn, value))
                    RaisePropertyChanged(nameof(RestrictedButtonVisible));
            }
        }

        bool _tobaccoOptedIn;
        public bool TobaccoOptedIn
        {
            get => _tobaccoOptedIn;
            set
            {
                if (SetProperty(ref _tobaccoOptedIn, value))
                    RaisePropertyChanged(nameof(RestrictedButtonVisible));
            }
        }

        /// <summary>
        /// The way to the age-restricted offers, for a signed-in member opted in to either kind.
        /// </summary>
        public bool RestrictedButtonVisible
        {
            // Once a value is set through the setter, it overrides the rule for good. Until then
            // the button is hidden while the restricted list shows, when signed out, or with
            // neither opt-in.
            get => _restrictedButtonVisible ?? (!ShowingRestrictedOffers && UserService.IsLoggedIn && (AlcoholOptedIn || TobaccoOptedIn));
            set { _restrictedButtonVisible = value; RaisePropertyChanged(); }
        }
        private bool? _restrictedButtonVisible;

        string _offersTitle;
        public string OffersTitle
        {
            get => _offersTitle;
            set => SetProperty(ref _offersTitle, value);
        }

        bool _isRefreshing;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        /// <summary>
        /// Radius choices in miles, since BoundsAround treats the radius as miles. A SelectedRadius
        /// of int.MaxValue means no box at all.
        /// </summary>
        public List<int> RadiusValues { get; } = new List<int> { 5, 25, 50 };

        public int SelectedRadius
        {
            get => OffersService.SelectedRadius;
            set
            {
                // Writes straight to the shared service. An equal value returns early and raises
                // nothing. Setting the radius does not refetch by itself.
                if (OffersService.SelectedRadius == value)
                    return;
                OffersService.SelectedRadius = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Shown only when a GPS search can happen, the same condition UpdateOffers checks: signed
        /// in and not the clipped list.
        /// </summary>
        public bool ShowDistancePicker => UserService.IsLoggedIn && !ShowingClipped;

        IOffer _selectedOffer;
        public IOffer SelectedOffer
        {
            get => _selectedOffer;
            set
            {
                // Selection acts as a tap: the offer opens and the selection is reset to null.
                // That reset re-enters the setter and stops at the null check, so the same offer
                // can be tapped again.
                if (!SetProperty(ref _selectedOffer, value) || value == null)
                    return;
                _ = NavigateToOfferDetails(value);
                SelectedOffer = null;
            }
        }

        public async Task NavigateToOfferDetails(IOffer offer)
        {
            if (offer == null)
                return;
            // OR keeps any tracking flags set earlier and adds Clicked before navigating.
            offer.TrackingStatus |= Services.OffersService.TrackingFlag.Clicked;
            await NavigationService.NavigateAsync(NavigationId.OFFER_DETAILS, new NavigationParameters { { NavigationParameterKey.OFFER, offer } });
        }

        /// <summary>
        /// Fetches the offers (around the member's position within SelectedRadius, or everywhere for
        /// the clipped list) and filters them for this list.
        /// </summary>
        public virtual async Task UpdateOffers(bool showProgressHud = true, bool fromBackground = false)
        {
            // A call made while an update runs is dropped, not queued; only the restricted-mode
            // check after the finally block runs again.
            if (_updating)
                return;
            _updating = true;
            // The mode is captured at the start so it can be compared with the current mode once
            // the run ends.
            var restricted = ShowingRestrictedOffers;
            // The spinner shows only for a user pull: (showProgressHud false, fromBackground
            // false) gives true; (true, false) or any background run gives false.
            IsRefreshing = !showProgressHud && !fromBackground;
            try
            {
                // Opt-ins are re-read on every run, so RestrictedButtonVisible follows profile
                // changes.
                AlcoholOptedIn = UserService.AlcoholTobaccoOptIns.HasFlag(OffersFilterFlag.Alcohol);
                TobaccoOptedIn = UserService.AlcoholTobaccoOptIns.HasFlag(OffersFilterFlag.Tobacco);

                Position? position = null;
                var bounds = LocationService.BOUNDS_ALL;
                // Position and box apply only to the nearby or restricted list of a signed-in
                // member. The clipped list, signed-out users and a failed GPS fix keep BOUNDS_ALL
                // with no position. A radius of int.MaxValue keeps the position but no box.
                if (!ShowingClipped && UserService.IsLoggedIn)
                {
                    var gps = await LocationService.TryGetGpsPosition(_requiredPermission);
                    if (gps.Succeeded)
                    {
                        position = gps.Data;
                        if (SelectedRadius != int.MaxValue)
                            bounds = BoundsAround(gps.Data, SelectedRadius);
                    }
                }

                // The captured flag is passed, not the live one. The returned label becomes the
                // title of the nearby list.
                var label = await OffersService.UpdateOffers(restricted, position, bounds);
                // Title priority: clipped, then restricted, then the service's label.
                OffersTitle = ShowingClipped ? Strings.ClippedOffersTitle : ShowingRestrictedOffers ? Strings.RestrictedOffersTitle : label;
                // Filtering uses the live flags, which may differ from the captured one; that is
                // why the mode is checked again after the run.
                Offers = await OffersService.FilterOffersForView(ShowingRestrictedOffers, ShowingClipped, UserService.AlcoholTobaccoOptIns);
                RaisePropertyChanged(nameof(ShowDistancePicker));
            }
            finally
            {
                // Background runs leave the loading dialog alone; every other run hides it,
                // whether or not the caller showed one.
                if (!fromBackground)
                    UserDialogs.HideLoading();
                IsRefreshing = false;
                // Cleared in finally, so a failed fetch does not block later updates. The
                // exception still propagates, and the mode recheck is then skipped.
                _updating = false;
            }
            // The list was switched (21+ or back) while this update ran: it is fetched again for the new choice.
            if (restricted != ShowingRestrictedOffers)
                await UpdateOffers(showProgressHud, fromBackground);
        }

        /// <summary>
        /// One degree of latitude is taken as 69 miles. A degree of longitude shrinks by the cosine
        /// of the latitude, floored at 0.01 so the divisor never nears zero close to the poles.
        /// </summary>
        static BoundingBox BoundsAround(Position p, int miles)
        {
            var lat = miles / 69.0;
            // Example: 25 miles at latitude 45 gives lat 25/69 = 0.362 degrees and lon 25/(69 ×
            // 0.707) = 0.512 degrees on each side.
            var lon = miles / (69.0 * Math.Max(Math.Cos(p.Latitude * Math.PI / 180), 0.01));
            return new BoundingBox
            {
                NorthernLatitude = p.Latitude + lat,
                SouthernLatitude = p.Latitude - lat,
                WesternLongitude = p.Longitude - lon,
                EasternLongitude = p.Longitude + lon
            };
        }

        /// <summary>
        /// Every activation refetches, passing the default progress-HUD flag.
        /// </summary>
        internal override void OnIsActive()
        {
            base.OnIsActive();
            _ = UpdateOffers();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Only a Clipped filter switches the mode. Other values, or a missing key, leave it
            // unchanged.
            if (parameters.TryGetValue(NavigationParameterKey.OFFERS_FILTER, out OffersFilterFlag filter) && filter == OffersFilterFlag.Clipped)
                ShowingClipped = true;
            // Fetches here only while nothing is loaded yet, since activation also fetches; an
            // overlapping call is dropped by _updating.
            if (Offers == null)
                _ = UpdateOffers();
        }
    }
}
