using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Talsafen.Api;
using Talsafen.Helpers;
using Talsafen.Extensions;
using Talsafen.Models;
using Talsafen.Resx;
using Talsafen.Services;
using Xamarin.Essentials.Interfaces;

namespace Talsafen.ViewModels
{
    /// <summary>
    /// The home tab: the member's clubs, the offers near them (or the age-restricted ones), and
    /// the sign-up and sign-in buttons while nobody is signed in.
    /// </summary>
    public class HomeViewModel : OffersViewModel
    {
        readonly IClubsService _clubsService;
        bool _tutorialChecked;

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
            Title = Strings.HomeTabTitle;

            EnrollCommand = new DelegateCommand(async () => await SignInOrUp(NavigationId.ENROLLMENT, Strings.EnrollSubmitButton));
            LoginCommand = new DelegateCommand(async () => await SignInOrUp(NavigationId.LOGIN, Strings.LoginLoginButton));
            ClubDetailsCommand = new DelegateCommand<Club>(async (club) =>
                await NavigationService.NavigateAsync(NavigationId.CLUB_DETAILS, new NavigationParameters { { NavigationParameterKey.CLUB, club } }));
            OffersCommand = new DelegateCommand(async () => await NavigationService.NavigateAsync(NavigationId.OFFERS));
            // A signed-out user's 21+ tap gets the toggle's sign-in prompt and stays on the plain offers.
            SetOffersFilterCommand = new DelegateCommand<OffersFilterFlag?>(async filter =>
                await UpdateAndFilterOffers(true, false, IsLoggedIn && filter != OffersFilterFlag.NotRestricted));
        }

        public DelegateCommand EnrollCommand { get; }
        public DelegateCommand LoginCommand { get; }
        public DelegateCommand<Club> ClubDetailsCommand { get; }
        public DelegateCommand OffersCommand { get; }
        public DelegateCommand<OffersFilterFlag?> SetOffersFilterCommand { get; }

        public bool IsLoggedIn => UserService.IsLoggedIn;
        public ObservableCollection<Club> Clubs => _clubsService.Clubs;
        public bool ShowClubsOffersToggleLayout => Settings.ClubsOffersLayout == "Toggle";
        public bool ShowClubsOffersVerticalLayout => Settings.ClubsOffersLayout == "Vertical";

        /// <summary>
        /// 21+ shows to a member opted in to alcohol or tobacco offers (and to a signed-out user,
        /// who is asked to sign in); it works once the member's age is verified or needs no check.
        /// </summary>
        public bool IsRestrictedToggleVisible => !IsLoggedIn || UserService.AlcoholTobaccoOptIns != OffersFilterFlag.NotRestricted;
        public bool IsRestrictedButtonEnabled => !IsLoggedIn || UserService.IsAgeVerifiedOrNoVerification;

        /// <summary>
        /// With light enrollment on, sign-up and sign-in open the light popup with the chosen flow
        /// as its destination, as EnrollmentRequiredViewModel does; else the full pages.
        /// </summary>
        async Task SignInOrUp(string page, string destination)
        {
            if (await WarnIfNoInternet())
                return;
            if (Settings.UseLightEnrollment.ToBoolean())
                await NavigationService.NavigateAsync(NavigationId.LIGHT_POPUP, new NavigationParameters { { "destination", destination } });
            else
                await NavigationService.NavigateAsync(page);
        }

        /// <summary>
        /// Re-reads the member's state (after sign-in or sign-out) and, when signed in, the clubs.
        /// </summary>
        public async void UpdateProperties()
        {
            RaisePropertyChanged(nameof(IsLoggedIn));
            RaisePropertyChanged(nameof(ShowDistancePicker));
            if (IsLoggedIn)
                await _clubsService.UpdateClubs(UserService.CardNumber);
            RaisePropertyChanged(nameof(Clubs));
            RaisePropertyChanged(nameof(IsRestrictedToggleVisible));
            RaisePropertyChanged(nameof(IsRestrictedButtonEnabled));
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
            // The tutorial opens once after a new install or a version change (App.OnInitialized
            // marks it unseen; closing it marks it seen).
            if (!_tutorialChecked && !Preferences.Get(PreferencesKey.TUTORIAL_SHOWN, false))
                _ = NavigationService.NavigateAsync(NavigationId.TUTORIAL_POPUP);
            _tutorialChecked = true;
        }
    }
}
