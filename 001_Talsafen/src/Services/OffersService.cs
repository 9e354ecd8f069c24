/*
 * Keeps one cached list of offers for the app and builds the lists the screens show from it. When
 * logged out, public offers are fetched and sorted by priority. When logged in, cardholder offers
 * inside a map box are fetched, given the distance to their nearest location and cut to the
 * selected radius. If restricted offers are included, the hourly cached restricted vendor offers
 * are merged in. FilterOffersForView picks a subset and hands it to the view in timed batches.
 * Delayed or immediate tracking passes report each delivered, shown or clicked offer id once per
 * session, grouped by vendor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Talsafen.Api;
using Talsafen.Exceptions;
using Talsafen.Extensions;
using Talsafen.Helpers;
using Talsafen.Models;
using Talsafen.Models.Bybe;
using Talsafen.Resx;
using Talsafen.ViewModels;
using P42.Utils;
using RestSharp;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Position = Xamarin.Forms.Maps.Position;

namespace Talsafen.Services
{
    public class OffersService : IOffersService
    {
        /// <summary>
        /// Preference key for the radius. It is read once into the static field and written back
        /// only by the SelectedRadius setter.
        /// </summary>
        private const string SELECTED_RADIUS = "SelectedRadius";
        /// <summary>
        /// MessagingCenter message name. Its int payload is 1 when filtering followed a radius
        /// change and 0 otherwise, including after a session clear.
        /// </summary>
        private const string OFFERS_UPDATE_RESET_SHOWN = "ScrollUpResetShownOffers";
        /// <summary>
        /// Distance returned when there is no position or no location is nearer.
        /// FindShortestDistance starts its minimum from this value, so locations farther away never
        /// lower it.
        /// </summary>
        private const double DISTANCE_NOT_FOUND = AppConstant.MAX_OFFER_DISTANCE;
        /// <summary>
        /// Number of offers placed in the view collection at once. The rest are appended later in
        /// the background.
        /// </summary>
        private const int INITIAL_OFFERS_TO_SHOW = 4;

        /// <summary>
        /// Static, so every instance shares one radius. It defaults to 5 when nothing is stored,
        /// and the constructor snaps it to a listed option.
        /// </summary>
        private static int _selectedRadius = Preferences.Get(SELECTED_RADIUS, 5);

        private IUserService _userService;
        private IKickbackApi _api;
        private ILocationService _locationService;
        private IBybeApi _bybeApi;
        private ICrashLog _crashLog;
        private IUserDialogs _userDialogs;
        /// <summary>
        /// Full cached restricted vendor offer list, refreshed at most hourly. Null means it is not
        /// loaded, or it was dropped because the alcohol opt-in is off.
        /// </summary>
        private List<BybeOffer> _allBybeOffers;
        /// <summary>
        /// Built once for the service's lifetime and shared by every vendor offer that has no store
        /// list of its own.
        /// </summary>
        private List<ILocation> _allBybeOfferLocations;
        /// <summary>
        /// Set while UpdateAllBybeOffers loads. Other callers poll every 200 ms until the cache
        /// appears.
        /// </summary>
        private bool inprogress_UpdateAllBybeOffers;
        /// <summary>
        /// Position and radius of the last successful located fetch. GetOffersForLocation compares
        /// them to decide whether to fetch again.
        /// </summary>
        private Position? _lastUpdatePosition;
        private int _lastUpdateRadius;
        /// <summary>
        /// List reference handed to the pending delayed tracking task. Scheduling the same
        /// reference again is skipped until the task clears it.
        /// </summary>
        private List<IOffer> _offersScheduledToTrack;
        /// <summary>
        /// Read and written from several threads. It is set under the lock but cleared without it.
        /// </summary>
        private volatile bool _trackOffersIsInProgress;
        private readonly object _trackOffersLock = new object();

        private List<IOffer> _allOffers = new List<IOffer>();
        /// <summary>
        /// Previous list, kept so that offers replaced by an update are still reported by the next
        /// tracking pass. That pass then sets it to null.
        /// </summary>
        private List<IOffer> _old_allOffers = new List<IOffer>();
        private List<CatalogOffer> _catalogOffers = new List<CatalogOffer>();
        /// <summary>
        /// Ids already reported this session, one set per event kind. HashSet.Add returning true is
        /// what lets an id be sent.
        /// </summary>
        private HashSet<string> _sessionDeliveredOffers = new HashSet<string>();
        private HashSet<string> _sessionShownOffers = new HashSet<string>();
        private HashSet<string> _sessionClickedOffers = new HashSet<string>();

        public int SelectedRadius
        {
            get => _selectedRadius;
            // Writes the preference only when the value changes.
            set
            {
                if (_selectedRadius != value)
                {
                    _selectedRadius = value;
                    Preferences.Set(SELECTED_RADIUS, _selectedRadius);
                }
            }
        }

        public DateTime LastBybeOffersUpdate { get; set; }

        public DateTime LastOffersUpdate { get; set; }

        public List<CheckedData> RadiusOptions { get; private set; }


        public OffersService(IUserDialogs userDialogs, ICrashLog crashLog, IUserService userService, IKickbackApi api,
            ILocationService locationService, IPreferences preferences, IBybeApi bybeApi, IGeocoding geocoding)
        {
            _userService = userService;
            _api = api;
            _locationService = locationService;
            _bybeApi = bybeApi;
            _crashLog = crashLog;
            _userDialogs = userDialogs;

            // RadiusOptions always starts null in a new instance, so this block always runs.
            if (RadiusOptions == null)
            {
                RadiusOptions = new List<CheckedData>();
                var isFound = false;
                // The stored radius snaps up to the first option at or above it. A stored 10
                // checks 25 and sets SelectedRadius to 25, while 5 stays 5.
                var miOptions = new[] { 5, 25, 50 };
                foreach (var radius in miOptions)
                {
                    var option = $"Within {radius} mi.";
                    if (!isFound && radius >= _selectedRadius)
                    {
                        isFound = true;
                        RadiusOptions.Add(new CheckedData(option, true, radius));
                        SelectedRadius = radius;
                    }
                    else RadiusOptions.Add(new CheckedData(option, false, radius));
                }

                // A stored radius above 50, such as 60, matches no option. It becomes
                // int.MaxValue, and only "All locations" is checked.
                if (!isFound) SelectedRadius = int.MaxValue;
                RadiusOptions.Add(new CheckedData("All locations", int.MaxValue == _selectedRadius,
                    int.MaxValue));
            }
        }


        #region offers (get, track, clip unclip)

        /// <summary>
        /// Flips the clip locally first so the UI changes at once, then calls the API on the thread
        /// pool. It flips back if the call fails or the user is not logged in. The method returns
        /// before the call finishes.
        /// </summary>
        public void TryFlipClip(IOffer offer)
        {
            offer.Clipped = !offer.Clipped;
            Task.Run(async () =>
            {
                if (!await UpdateClips(offer)) offer.Clipped = !offer.Clipped;
            });
        }


        private async Task<bool> UpdateClips(IOffer offer)
        {
            // When this returns true, no API call is made, and the caller reverts the flip.
            if (_userService.ShowPopUpOnNotLoggedIn()) return false;
            var apiResponse =
                await _api.UpdateClips(_userService.CardNumber, offer.Id, offer.Clipped ? "add" : "remove");
            return apiResponse.Succeeded;
        }


        /// <summary>
        /// Returns the label for the radius. It is always "All locations" when logged out. When
        /// logged in it is the first option whose Tag is at least the radius, so 25 gives "Within
        /// 25 mi.", falling back to the last option.
        /// </summary>
        public virtual async Task<string> UpdateOffers(bool includeRestricted, Position? position, BoundingBox boundingBox)
        {
            // Remembers the list about to be replaced so the next tracking pass still reports
            // those offers.
            _old_allOffers = _allOffers;
            var updatedOffersLabel = "All locations";
            if (!_userService.IsLoggedIn)
            {
                _userDialogs.ShowLoading(Strings.OffersLoadingText);
                var pubOffersResult = await _api.GetPublicOffers();
                if (pubOffersResult?.Data == null)
                {
                    _allOffers = new List<IOffer>();
                    // MinValue makes the one-hour age check fail, so the next located update
                    // fetches again.
                    LastOffersUpdate = DateTime.MinValue;
                }
                else
                {
                    // Public offers are sorted by priority only. No distance or radius filtering
                    // applies.
                    _allOffers = pubOffersResult.Data.OrderByDescending(o => o.Priority).ToList<IOffer>();
                    LastOffersUpdate = DateTime.Now;
                }
            }
            else
            {
                updatedOffersLabel = RadiusOptions.FirstOrDefault(item => item.Tag >= _selectedRadius)?.Name ??
                       RadiusOptions.Last().Name;

                // True when _allOffers was replaced. AddBybeOffersInBox uses it to decide whether
                // old vendor offers must be stripped first.
                var locationOffersUpdated = await GetOffersForLocation(boundingBox, position, includeRestricted);
                if (includeRestricted) await AddBybeOffersInBox(position, boundingBox, locationOffersUpdated);
            }

            ScheduleTrackOffersOnBackGround(5000);
            return updatedOffersLabel;
        }


        /// <summary>
        /// Does nothing if this exact list is already pending, if it is empty, or if the user is
        /// logged out. The copy is taken now, and the card number is read inside the task before
        /// the sleep. The marker is cleared after the delay, so the same list can be scheduled
        /// again later.
        /// </summary>
        public void ScheduleTrackOffersOnBackGround(int delayMs)
        {
            if (_offersScheduledToTrack == _allOffers || _allOffers.Count() == 0 || !_userService.IsLoggedIn) return;
            _offersScheduledToTrack = _allOffers;
            var copyOf_allOffers = new List<IOffer>(_offersScheduledToTrack);

            Task.Run(() =>
            {
                var cardNumber = _userService.CardNumber;
                Thread.Sleep(delayMs);
                _offersScheduledToTrack = null;
                TrackAllOffersNow(copyOf_allOffers, cardNumber);
            });
        }


        /// <summary>
        /// Returns false at once when vendor credentials are blank. It waits while another call
        /// loads an empty cache. A cache younger than one hour answers by itself; otherwise the
        /// vendor API is fetched.
        /// </summary>
        public async Task<bool> UpdateAllBybeOffers(Position? position, bool showLoading = true)
        {
            if (string.IsNullOrWhiteSpace(Settings.BybeUserName) ||
                string.IsNullOrWhiteSpace(Settings.BybePassword))
                return false;

            // Without the alcohol opt-in, cached vendor offers are removed from the main list and
            // the cache is dropped.
            if (!_userService.AlcoholTobaccoOptIns.HasFlag(OffersFilterFlag.Alcohol))
            {
                if (_allBybeOffers?.Count > 0)
                    if (_allOffers.Any(o => o is BybeOffer)) _allOffers = _allOffers.Except(_allBybeOffers).ToList();
                _allBybeOffers = null;
                return false;
            }

            while (_allBybeOffers == null && inprogress_UpdateAllBybeOffers) await Task.Delay(200);

            // For example, a cache loaded 40 minutes ago returns whether it is non-empty, with no
            // API call.
            if (_allBybeOffers != null && ((DateTime.Now - LastBybeOffersUpdate).TotalHours < 1.00))
                return _allBybeOffers.Count > 0;

            inprogress_UpdateAllBybeOffers = true;
            if (showLoading) _userDialogs.ShowLoading(Strings.OffersLoadingText);

            // A null response leaves the old cache and timestamp in place, and the result is based
            // on the old cache.
            var all_BybeOffers = await _bybeApi.GetAllOffersAsync();
            if (all_BybeOffers != null)
            {
                LastBybeOffersUpdate = DateTime.Now;

                // Keeps offers with no redemptions, or with fewer accepted, disbursed or
                // failed_payment_method redemptions than PerConsumerLimit. A limit of 2 with one
                // accepted and one rejected redemption counts 1, so the offer is kept.
                _allBybeOffers = all_BybeOffers.Where(o => o.Redemptions == null ||
                                                           o.Redemptions.Count(r => r.Status == "accepted" ||
                                                                                    r.Status == "disbursed" ||
                                                                                    r.Status == "failed_payment_method") <
                                                           o.PerConsumerLimit).ToList();


                // Vendor stores are matched to app locations by StoreNumber equal to
                // RetailerIdentifier. With no locations, the offers keep their Stores and
                // locations unchanged.
                var allLocations = await _locationService.GetLocations(_locationService.BOUNDS_ALL);
                if (allLocations?.Count > 0)
                {
                    var sb = new StringBuilder();
                    var bybeLocationsSets = new Dictionary<string, List<ILocation>>();
                    foreach (var offer in _allBybeOffers)
                    {
                        // Offers without a store list get the shared list of every vendor store
                        // known to the app.
                        if (offer.Stores == null)
                        {
                            if (_allBybeOfferLocations == null)
                            {
                                _allBybeOfferLocations = new List<ILocation>();
                                var stores = await _bybeApi.GetAllStoresAsync();
                                if (stores?.Count > 0)
                                    foreach (var store in stores)
                                    {
                                        var findLocation = allLocations.FirstOrDefault(l =>
                                            l.StoreNumber == store.RetailerIdentifier);
                                        if (findLocation != null) _allBybeOfferLocations.Add(findLocation);
                                    }
                            }

                            offer.AllOfferLocations = _allBybeOfferLocations;
                            continue;
                        }

                        // The key is the CustomerIds of the matched locations in store order, such
                        // as "12,40,". Offers with the same key end up sharing one list instance.
                        sb.Clear();
                        foreach (var store in offer.Stores)
                        {
                            var findLocation =
                                allLocations.FirstOrDefault(l => l.StoreNumber == store.RetailerIdentifier);
                            if (findLocation != null)
                            {
                                sb.Append(findLocation.CustomerId).Append(',');
                                offer.AllOfferLocations.Add(findLocation);
                            }
                        }

                        if (bybeLocationsSets.TryGetValue(sb.ToString(), out var existingLocations))
                            offer.AllOfferLocations = existingLocations;
                        else
                            bybeLocationsSets.Add(sb.ToString(), offer.AllOfferLocations);

                        // Stores is dropped once its locations have been resolved into
                        // AllOfferLocations.
                        offer.Stores = null;
                    }
                }
            }

            // Clearing the flag also releases callers polling in the wait loop.
            inprogress_UpdateAllBybeOffers = false;
            return _allBybeOffers?.Count > 0;
        }


        private async Task AddBybeOffersInBox(Position? position, BoundingBox boundingBox, bool allOffersWasUpdated)
        {
            if (!await UpdateAllBybeOffers(position))
                return;

            // If the main list was kept rather than refetched, old vendor offers are removed first
            // so they are not added twice.
            if (!allOffersWasUpdated)
                _allOffers = _allOffers.Where(o => !(o is BybeOffer)).ToList();

            await _locationService.GetLocations(boundingBox);
            foreach (var bybeOffer in _allBybeOffers)
            {
                // With a position, an offer is added only if its nearest vendor location lies
                // within the radius. Without a position, every offer is added with an empty
                // OfferLocations and its ShortestDistance unchanged.
                if (position.HasValue)
                {
                    bybeOffer.ShortestDistance = FindShortestDistance(position, bybeOffer.AllOfferLocations);
                    bybeOffer.OfferLocations = bybeOffer.AllOfferLocations;
                    if (bybeOffer.ShortestDistance <= _selectedRadius)
                        _allOffers.Add(bybeOffer);
                }
                else
                {
                    bybeOffer.OfferLocations = new List<ILocation>();
                    _allOffers.Add(bybeOffer);
                }
            }
        }


        /// <summary>
        /// Fetches again when the radius changed, when there is no earlier position, or when the
        /// position moved more than radius/4. That is integer division: 5 gives 1, 25 gives 6 and
        /// 50 gives 12. A list older than one hour is always fetched again.
        /// </summary>
        private async Task<bool> GetOffersForLocation(BoundingBox bounds, Position? position, bool includeRestricted)
        {
            var shouldUpdate = false;
            if (_lastUpdateRadius != _selectedRadius) shouldUpdate = true;
            else if (position.HasValue)
            {
                if (!_lastUpdatePosition.HasValue) shouldUpdate = true;
                else shouldUpdate = position.Value.DistanceTo(_lastUpdatePosition.Value) > (_selectedRadius / 4);
            }

            if (!shouldUpdate && ((DateTime.Now - LastOffersUpdate).TotalHours < 1.00))
            {
                // On the cached path only distances are recomputed for the new position. Offers
                // are not filtered by radius again.
                foreach (var offer in _allOffers) offer.ShortestDistance = FindShortestDistance(position, offer.OfferLocations);
                return false;
            }

            var restrictions = "";
            // "both" is sent only when the age check passes and at least one opt-in flag is set;
            // otherwise an empty string is sent.
            if (_userService.IsAgeVerifiedOrNoVerification && (int)_userService.AlcoholTobaccoOptIns > 0)
                restrictions = "both";

            _userDialogs.ShowLoading(Strings.OffersLoadingText);
            var apiOffers = await _api.GetCardholderOffersLocationsInBox(_userService.CardNumber, bounds, restrictions);
            // A failed fetch empties the list and returns true, so callers treat it as replaced.
            // The last position and radius stay unchanged.
            if (apiOffers?.Data == null)
            {
                _allOffers = new List<IOffer>();
                LastOffersUpdate = DateTime.MinValue;
                return true;
            }

            LastOffersUpdate = DateTime.Now;
            _lastUpdatePosition = position;
            _lastUpdateRadius = _selectedRadius;
            _allOffers = AssignShortestDistanceAndIsSpecialTobaccoOffer(apiOffers.Data, position,
                apiOffers.SpecialOffers, includeRestricted).ToList<IOffer>();

            return true;
        }


        /// <summary>
        /// Keeps enabled offers whose display date has passed and whose end date is unset
        /// (MinValue) or not before today; an offer ending today stays in all day. With a position,
        /// offers beyond the radius are dropped and the rest sorted nearest first. The tobacco
        /// entry is added after this filtering, so distance never removes it.
        /// </summary>
        private List<Offer> AssignShortestDistanceAndIsSpecialTobaccoOffer(List<Offer> offers, Position? position,
            Dictionary<string, string> specialOffers, bool restricted = false)
        {
            var offersResult = offers.Where(o => o.Enabled &&
                                                 o.DisplayDate <= DateTime.Now && (o.EndDate == DateTime.MinValue ||
                                                                                   o.EndDate.Date >=
                                                                                   DateTime.Now.Date)).ToList();
            if (position != null)
            {
                foreach (var offer in offersResult)
                {
                    // Each OfferedAt entry contributes the value of its first key/value pair as a
                    // location.
                    var offerLocations = offer.OfferedAt?.Select(o => o.FirstOrDefault().Value);
                    if (offerLocations != null && offerLocations.Count() > 0)
                        offer.ShortestDistance = FindShortestDistance(position, offerLocations);
                }

                offersResult = offersResult.Where(o => o.ShortestDistance <= _selectedRadius)
                    .OrderBy(o => o.ShortestDistance).ToList();
            }

            var tobaccoProvider = Strings.SpecialOffersTobaccoProvider;
            if (specialOffers != null && specialOffers.ContainsKey(tobaccoProvider) &&
                !string.IsNullOrWhiteSpace(specialOffers[tobaccoProvider]))
                offersResult.Add(new Offer
                {
                    Priority = int.MaxValue,
                    Description = Strings.SpecialOffersTobaccoTitle,
                    Subtitle = Strings.SpecialOffersTobaccoSubtitle,
                    OfferUrl = specialOffers[tobaccoProvider],
                    IsSpecialTobaccoOffer = true
                });

            return offersResult;
        }

        /// <summary>
        /// Returns the smallest distance rounded to one decimal. Distances 3.14 and 7.9 give 3.1,
        /// and an empty list gives DISTANCE_NOT_FOUND.
        /// </summary>
        private double FindShortestDistance(Position? currentPosition, IEnumerable<ILocation> locations)
        {
            if (!currentPosition.HasValue)
                return DISTANCE_NOT_FOUND;

            double minDist = DISTANCE_NOT_FOUND;
            foreach (var location in locations)
            {
                var locationPosition = new Position(location.Latitude, location.Longitude);
                var distance = currentPosition.Value.DistanceTo(locationPosition);
                if (distance < minDist) minDist = distance;
            }

            return Math.Round(minDist, 1);
        }


        public async Task<ObservableCollection<IOffer>> FilterOffersForView(bool isRestricted, bool isClipped,
            OffersFilterFlag curRestrictionType, bool isDoneAfterRadiusChange = false)
        {
            // An empty main list yields an empty view even for clipped offers, without looking at
            // the vendor cache.
            if (_allOffers.Count == 0) return new ObservableCollection<IOffer>();

            List<IOffer> offersForView = null;

            // offersForView is always null here, so this block always runs.
            if (offersForView == null)
            {
                // The clipped view holds clipped main offers plus clipped cached vendor offers
                // when the alcohol opt-in is on. Otherwise alcohol offers are removed. Tobacco
                // offers are removed without the tobacco opt-in.
                if (isClipped)
                {
                    offersForView = _allOffers.Where(o => o.Clipped).ToList();
                    if (_userService.AlcoholTobaccoOptIns.HasFlag(OffersFilterFlag.Alcohol))
                    {
                        // The position is null and showLoading is left at true, so this may show
                        // loading and fetch vendor offers.
                        if (await UpdateAllBybeOffers(null))
                            foreach (var bybeOffer in _allBybeOffers.Where(o => o.Clipped))
                                if (!offersForView.Contains(bybeOffer))
                                    offersForView.Add(bybeOffer);
                    }
                    else offersForView = offersForView.Where(o => !o.AlcoholOffer).ToList();

                    if (!_userService.AlcoholTobaccoOptIns.HasFlag(OffersFilterFlag.Tobacco))
                        offersForView = offersForView.Where(o => !o.TobaccoOffer).ToList();
                }
                else if (!isRestricted)
                    offersForView = new List<IOffer>(_allOffers.Where(o => !o.AlcoholOffer && !o.TobaccoOffer));
                else if (curRestrictionType == OffersFilterFlag.AlcoholAndTobacco)
                    offersForView = new List<IOffer>(_allOffers.Where(o => o.AlcoholOffer || o.TobaccoOffer));
                else if (curRestrictionType == OffersFilterFlag.Alcohol)
                    offersForView = new List<IOffer>(_allOffers.Where(o => o.AlcoholOffer));
                else if (curRestrictionType == OffersFilterFlag.Tobacco)
                    offersForView = new List<IOffer>(_allOffers.Where(o => o.TobaccoOffer));
                else offersForView = new List<IOffer>();
            }

            // The second OrderBy becomes the main key. Because LINQ ordering is stable, unclipped
            // offers come first and each group keeps priority descending. Priorities 9 clipped, 5
            // and 7 unclipped give 7, 5, 9.
            offersForView = offersForView.OrderByDescending(o => o.Priority).OrderBy(o => o.Clipped).ToList();

            var observableOffers =
                new ObservableCollection<IOffer>(offersForView.Take(INITIAL_OFFERS_TO_SHOW));

            Device.BeginInvokeOnMainThread(() => { MessagingCenter.Send<object, int>(this, OFFERS_UPDATE_RESET_SHOWN, isDoneAfterRadiusChange ? 1 : 0); });

            // The rest are appended two at a time every 250 ms on the main thread. Nine offers
            // give four at once, then two, two and one. The returned collection keeps growing
            // after this method returns.
            if (offersForView.Count > INITIAL_OFFERS_TO_SHOW)
                Task.Run(() =>
                {
                    var i = INITIAL_OFFERS_TO_SHOW;
                    while (i < offersForView.Count)
                    {
                        // A fresh list on each pass, so each main-thread callback adds only its
                        // own batch.
                        var newOffersToAppend = new List<IOffer> { offersForView[i++] };
                        if (i < offersForView.Count) newOffersToAppend.Add(offersForView[i++]);
                        Thread.Sleep(250);
                        Device.BeginInvokeOnMainThread(() => observableOffers.AddRange(newOffersToAppend));
                    }
                });

            return observableOffers;
        }

        /// <summary>
        /// Tracks right away, with no delay, and only when logged in. It works on a copy of the
        /// current list.
        /// </summary>
        public void TrackAllOffersNow()
        {
            if (_userService.IsLoggedIn)
            {
                var copyOf_allOffers = new List<IOffer>(_allOffers);
                TrackAllOffersNow(copyOf_allOffers, _userService.CardNumber);
            }
        }

        public void ClearTrackingSession()
        {
            // New sets, so a tracking pass still running adds to none that is being cleared.
            _sessionDeliveredOffers = new HashSet<string>();
            _sessionShownOffers = new HashSet<string>();
            _sessionClickedOffers = new HashSet<string>();
            _allOffers = new List<IOffer>();
            LastOffersUpdate = DateTime.MinValue;
            _offersScheduledToTrack = null;
            MessagingCenter.Send<object, int>(this, OFFERS_UPDATE_RESET_SHOWN, 0);
        }


        /// <summary>
        /// Delivered is 0, so HasFlag(Delivered) is true for any value. Only Shown and Clicked are
        /// tested, and 3 means both.
        /// </summary>
        [Flags]
        public enum TrackingFlag
        {
            Delivered = 0,
            Shown = 1,
            Clicked = 2
        }


        /// <summary>
        /// Comma-terminated id lists, one per event kind, such as "a1,b2,".
        /// </summary>
        private class TrackingSet
        {
            public StringBuilder Delivered { get; } = new StringBuilder();
            public StringBuilder Shown { get; } = new StringBuilder();
            public StringBuilder Clicked { get; } = new StringBuilder();
        }


        private void TrackAllOffersNow(List<IOffer> copyOf_allOffers_toTrack, string cardNumberIn)
        {
            // Only one pass runs at a time. An overlapping call returns without reporting, and
            // leaves the running pass its flag.
            lock (_trackOffersLock)
            {
                if (_trackOffersIsInProgress || string.IsNullOrEmpty(cardNumberIn)) return;
                _trackOffersIsInProgress = true;
            }
            try
            {
                // Replaced offers are added once, then the field is set to null. Ids present in
                // both lists are reported only once because of the session sets.
                if (_old_allOffers?.Count > 0) copyOf_allOffers_toTrack.AddRange(_old_allOffers);
                _old_allOffers = null;
                if (copyOf_allOffers_toTrack.Count() == 0) return;

                var cardNumber = cardNumberIn;
                var kbTracking = new TrackingSet();
                var vendorTracking = new Dictionary<string, TrackingSet>();
                TrackingSet tracking;
                foreach (var offer in copyOf_allOffers_toTrack)
                {
                    string offerId;
                    // Offers without a vendor are reported by Id in one shared set. Vendor offers
                    // are reported by ExternalId in a set per vendor.
                    if (string.IsNullOrEmpty(offer.VendorName))
                    {
                        offerId = offer.Id;
                        tracking = kbTracking;
                    }
                    else
                    {
                        offerId = offer.ExternalId;
                        if (!vendorTracking.TryGetValue(offer.VendorName, out tracking))
                        {
                            tracking = new TrackingSet();
                            vendorTracking.Add(offer.VendorName, tracking);
                        }
                    }

                    // Every offer is reported as delivered the first time its id is seen this
                    // session.
                    if (_sessionDeliveredOffers.Add(offerId)) tracking.Delivered.Append($"{offerId},");

                    if ((int)offer.TrackingStatus > 0)
                    {
                        if (offer.TrackingStatus.HasFlag(TrackingFlag.Shown))
                            if (_sessionShownOffers.Add(offerId))
                                tracking.Shown.Append($"{offerId},");
                        if (offer.TrackingStatus.HasFlag(TrackingFlag.Clicked))
                            if (_sessionClickedOffers.Add(offerId))
                                tracking.Clicked.Append($"{offerId},");
                    }
                }

                // Cleared before the network calls, so another pass may start while these are
                // sent. The finally block clears it again on every exit.
                _trackOffersIsInProgress = false;

                // The app's own offers go with the first vendor only. With vendors A and B, A is
                // sent with the own set and B with null. With no vendors, the own set is sent
                // alone.
                if (vendorTracking.Count == 0) TrackAllStatuses(cardNumber, kbTracking, null, null);
                else
                    foreach (var vendorName in vendorTracking.Keys)
                    {
                        TrackAllStatuses(cardNumber, kbTracking, vendorName, vendorTracking[vendorName]);
                        kbTracking = null;
                    }
            }
            catch (Exception exc)
            {
                // Errors are logged and not rethrown.
                var message = $"{exc.Message}\n{exc.InnerException?.Message}\n{exc.StackTrace}";
                _crashLog.LogUnhandledException(new CodeFlowCrashException(message, ExceptionType.CaughtExeption),
                    nameof(TrackAllOffersNow));
            }
            finally
            {
                _trackOffersIsInProgress = false;
            }
        }


        /// <summary>
        /// Makes three calls, named "Delivered", "Impression" and "Click". A null set is passed on
        /// as null.
        /// </summary>
        private void TrackAllStatuses(string cardNumber, TrackingSet kbTr, string vendorname, TrackingSet extTr)
        {
            _api.TrackOffers(cardNumber, kbTr?.Delivered, extTr?.Delivered, vendorname, "Delivered");
            _api.TrackOffers(cardNumber, kbTr?.Shown, extTr?.Shown, vendorname, "Impression");
            _api.TrackOffers(cardNumber, kbTr?.Clicked, extTr?.Clicked, vendorname, "Click");
        }

        #endregion



        /// <summary>
        /// Searches the main list first and then the vendor cache. It returns the first offer with
        /// a matching Id, or null if none matches.
        /// </summary>
        public IOffer FindOffer(string offerId) => _allOffers.Concat<IOffer>(_allBybeOffers ?? new List<BybeOffer>()).FirstOrDefault(o => o.Id == offerId);

        /// <summary>
        /// The first non-empty successful result is cached. An empty result is fetched again on
        /// each call, and a failure returns null.
        /// </summary>
        public async Task<List<CatalogOffer>> GetCatalogOffers()
        {
            if (_catalogOffers?.Count > 0) return _catalogOffers;
            var trimChars = new[] { '\"', '\\' };
            var catalogOffers = await _api.GetCatalogOffers();
            if (!catalogOffers.Succeeded) return null;
            foreach (var o in catalogOffers.Data)
            {
                // Quote and backslash characters are trimmed from both ends of the image string.
                if (o.ProductImage != null) o.ProductImage = o.ProductImage.Trim(trimChars);
                // When the header text is set, it is appended as text to PointsToAdd.
                if (!string.IsNullOrWhiteSpace(Strings.CatalogOffersHeaderText))
                    o.PointsToAdd = o.PointsToAdd + Strings.CatalogOffersHeaderText;
            }

            _catalogOffers = catalogOffers.Data;
            return catalogOffers.Data;
        }
    }
}
