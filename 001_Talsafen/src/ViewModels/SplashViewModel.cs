/*
 * Loads the signed-in member's account, featured promo and other data, then opens the main
 * dashboard with at most one deep-link page pushed on top of it. OnNavigatedTo awaits the three
 * loads in order and then asks DeepLinkTarget which page the pending link in the shared deep-link
 * service names. DeepLinkTarget tries the offer, then the club, then the promo code, and may
 * refresh the offers or clubs cache to find the item. It clears all three link flags however it
 * ends, so a link opens at most once.
 */
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Prism.Navigation;
using Prism.Services;
using Talsafen.Helpers;
using Talsafen.Models;
using Talsafen.Services;

namespace Talsafen.ViewModels
{
    /// <summary>
    /// Shown while the signed-in member's details load. Then it opens the dashboard, and on top of
    /// it the offer, club or promo code a deep link or tapped notification asked for.
    /// </summary>
    public class SplashViewModel : ViewModelBase
    {
        readonly IUserService _userService;
        readonly IPromoService _promoService;
        readonly IOffersService _offersService;
        readonly IClubsService _clubsService;
        readonly ILocationService _locationService;
        readonly IDeepLinkService _deepLinkService;
        readonly IUserDialogs _userDialogs;

        public SplashViewModel(INavigationService navigationService,
                               IPageDialogService pageDialogService,
                               IDeviceService deviceService,
                               IAnalyticsService analyticsService,
                               IUserService userService,
                               IPromoService promoService,
                               IOffersService offersService,
                               IClubsService clubsService,
                               ILocationService locationService,
                               IDeepLinkService deepLinkService,
                               IUserDialogs userDialogs)
            : base(navigationService, pageDialogService, deviceService, analyticsService)
        {
            _userService = userService;
            _promoService = promoService;
            _offersService = offersService;
            _clubsService = clubsService;
            _locationService = locationService;
            _deepLinkService = deepLinkService;
            _userDialogs = userDialogs;
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Members who are not logged in skip all three loads and go straight to link
            // resolution. A club link is then ignored, because its branch also requires a login.
            if (_userService.IsLoggedIn)
            {
                await _userService.GetUserAccountInfo();
                await _promoService.GetFeaturedPromo();
                await _userService.GetAllOtherInfoForLoggedInUser();
            }

            var (target, targetParameters) = await DeepLinkTarget();
            // For a target of OFFER_DETAILS the path becomes the dashboard id, a slash and
            // OFFER_DETAILS, so the offer page opens over the dashboard with the offer as its
            // parameter. With no target the dashboard opens alone and the parameters are null.
            await NavigationService.NavigateAsync(NavigationId.NEW_MAIN_DASHBOARD + (target == null ? "" : "/" + target), targetParameters);
        }

        /// <summary>
        /// The page the pending deep link opens (the first of offer, club, promo code that is set),
        /// or null. The flags are cleared once read.
        /// </summary>
        internal async Task<(string, NavigationParameters)> DeepLinkTarget()
        {
            var dl = _deepLinkService;
            try
            {
                // An offer missing from the cached list triggers one refresh across all location
                // bounds and a second lookup. If it is still missing, the checks fall through to
                // the club and promo branches.
                if (dl.ShouldNavigateToOffer && !string.IsNullOrEmpty(dl.OfferId))
                {
                    var offer = _offersService.FindOffer(dl.OfferId);
                    if (offer == null)
                    {
                        await _offersService.UpdateOffers(true, null, _locationService.BOUNDS_ALL);
                        _userDialogs.HideLoading();
                        offer = _offersService.FindOffer(dl.OfferId);
                    }
                    if (offer != null)
                        return (NavigationId.OFFER_DETAILS, new NavigationParameters { { NavigationParameterKey.OFFER, offer } });
                }

                // Clubs are refreshed for the member's card number before the match by id. A null
                // Clubs list yields no match and falls through to the promo check.
                if (dl.ShouldNavigateToClub && !string.IsNullOrEmpty(dl.ClubId) && _userService.IsLoggedIn)
                {
                    await _clubsService.UpdateClubs(_userService.CardNumber);
                    var club = _clubsService.Clubs?.FirstOrDefault(c => c.Id == dl.ClubId);
                    if (club != null)
                        return (NavigationId.CLUB_DETAILS, new NavigationParameters { { NavigationParameterKey.CLUB, club } });
                }

                // A promo-code link carries no id and no parameters; it only opens the popup.
                if (dl.ShouldNavigateToPromo)
                    return (NavigationId.PROMO_CODE_POPUP, null);

                return (null, null);
            }
            finally
            {
                // Runs on every return and on an exception, and clears even flags whose branch
                // never ran. For example, with both the offer and promo flags set and the offer
                // found, the promo popup is never shown.
                dl.ShouldNavigateToOffer = dl.ShouldNavigateToClub = dl.ShouldNavigateToPromo = false;
            }
        }
    }
}
