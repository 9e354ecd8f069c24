using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Talsafen.Api;
using Talsafen.Helpers;
using Talsafen.Models;
using Talsafen.Services;
using Xamarin.Essentials.Interfaces;

namespace Talsafen.ViewModels
{
    /// <summary>
    /// The home tab: the member's points, card and clubs, the offers near them, and the sign-up
    /// and sign-in buttons while nobody is signed in.
    /// </summary>
    public class HomeViewModel : OffersViewModel
    {
        readonly IClubsService _clubsService;

        public HomeViewModel(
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
            ILocationService locationService,
            IClubsService clubsService) : base(navigationService, pageDialogService,
                deviceService, api, userDialogs, userService, preferences, geolocation,
                analyticsService, deepLinkService, permissions, locationService)
        {
            _clubsService = clubsService;
            Title = Resx.Strings.HomeTabTitle;

            EnrollCommand = new DelegateCommand(async () => await NavigationService.NavigateAsync(NavigationId.ENROLLMENT));
            LoginCommand = new DelegateCommand(async () => await NavigationService.NavigateAsync(NavigationId.LOGIN));
            ClubDetailsCommand = new DelegateCommand<Club>(async (club) =>
                await NavigationService.NavigateAsync(NavigationId.CLUB_DETAILS, new NavigationParameters { { NavigationParameterKey.CLUB, club } }));
        }

        public DelegateCommand EnrollCommand { get; }
        public DelegateCommand LoginCommand { get; }
        public DelegateCommand<Club> ClubDetailsCommand { get; }

        public bool IsLoggedIn => UserService.IsLoggedIn;
        public int Points => UserService.Balance;
        public string CardNumber => UserService.CardNumber;
        public ObservableCollection<Club> Clubs => _clubsService.Clubs;

        /// <summary>
        /// Re-reads the member's state (after sign-in or sign-out) and, when signed in, the balance
        /// and clubs.
        /// </summary>
        public async void UpdateProperties()
        {
            RaisePropertyChanged(nameof(IsLoggedIn));
            RaisePropertyChanged(nameof(ShowDistancePicker));
            if (IsLoggedIn)
            {
                await UserService.GetBalance();
                await _clubsService.UpdateClubs(UserService.CardNumber);
            }
            RaisePropertyChanged(nameof(Points));
            RaisePropertyChanged(nameof(CardNumber));
            RaisePropertyChanged(nameof(Clubs));
        }

        public async Task UpdateAndFilterOffers(bool showProgressHud, bool showingClipped, bool showingRestricted)
        {
            ShowingClipped = showingClipped;
            ShowingRestrictedOffers = showingRestricted;
            await UpdateOffers(showProgressHud);
        }

        internal override void OnIsActive()
        {
            UpdateProperties();
            base.OnIsActive();
        }
    }
}
