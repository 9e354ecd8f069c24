/*
 * Shows the offers flagged as alcohol or tobacco, narrowed by two toggles stored in device
 * preferences. Each refresh runs the base class's UpdateOffers and then rebuilds FilteredOffers.
 * Either toggle also rebuilds the list once Offers exists. On navigation it loads account info and
 * copies the alcohol and tobacco opt-ins from the user service. When neither opt-in is set and no
 * age-check id is stored, it sends an "Animate Banner" message. The banner and resubmit commands
 * call VerifyAge, show any returned message in an alert and then refresh the offers.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Talsafen.Api;
using Talsafen.Extensions;
using Talsafen.Models;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Acr.UserDialogs;
using Talsafen.Services;
using Xamarin.Essentials;

namespace Talsafen.ViewModels
{
    public class RestrictedOffersViewModel : OffersViewModel
    {
        #region -- Public properties --
        /// <summary>
        /// Command to open the details of an offer.
        /// </summary>
        DelegateCommand<Offer> _offerDetailsCommand;
        public DelegateCommand<Offer> OfferDetailsCommand
        {
            get { return _offerDetailsCommand; }
            private set
            {
                // Skipping an identical assignment keeps OnPropertyChanged from firing when
                // nothing changed; each command property below uses the same guard.
                if (Equals(_offerDetailsCommand, value))
                    return;

                _offerDetailsCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Command to resubmit age verification.
        /// </summary>
        DelegateCommand _resubmitAgeVerificationCommand;
        public DelegateCommand ResubmitAgeVerificationCommand
        {
            get { return _resubmitAgeVerificationCommand; }
            private set
            {
                if (Equals(_resubmitAgeVerificationCommand, value))
                    return;

                _resubmitAgeVerificationCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Command when the user taps the banner
        /// </summary>
        DelegateCommand _bannerTapped;
        public DelegateCommand BannerTapped
        {
            get { return _bannerTapped; }
            private set
            {
                if (Equals(_bannerTapped, value))
                    return;

                _bannerTapped = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Command for the close banner X button
        /// </summary>
        DelegateCommand _closeBannerButtonTapped;
        public DelegateCommand CloseBannerButtonTapped
        {
            get { return _closeBannerButtonTapped; }
            private set
            {
                if (Equals(_closeBannerButtonTapped, value))
                    return;

                _closeBannerButtonTapped = value;
                OnPropertyChanged();
            }
        }
        #endregion

        public RestrictedOffersViewModel(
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
            ILocationService locationService) : base(navigationService, pageDialogService, 
                deviceService, api, userDialogs, userService, preferences, geolocation, 
                analyticsService, deepLinkService, permissions, locationService)
        {
            // The lambda is async void, so executing the command returns at the first await that
            // yields, before navigation completes.
            OfferDetailsCommand = new DelegateCommand<Offer>(async (offer) =>
            {
                await NavigateToOfferDetails(offer);
            });

            CloseBannerButtonTapped = new DelegateCommand(CloseBanner);

            // A loading overlay is shown while VerifyAge(true) runs and is hidden before any
            // alert, and the offers are reloaded whether or not a message came back.
            ResubmitAgeVerificationCommand = new DelegateCommand(async () => {

                UserDialogs.ShowLoading(Resx.Strings.SubmittingAgeVerification);

                var message = await UserService.VerifyAge(true);

                UserDialogs.HideLoading();

                // A non-blank string from VerifyAge becomes the alert body; a null, empty or
                // whitespace result skips the alert.
                if (!string.IsNullOrWhiteSpace(message))
                {
                    await PageDialogService.DisplayAlertAsync(Resx.Strings.AgeVerificationExceptionTitle, message, Resx.Strings.GlobalOkButton);
                }

                // Goes through the override below, so FilteredOffers is rebuilt from the freshly
                // loaded Offers.
                await UpdateOffers(true);
            });

            BannerTapped = new DelegateCommand(async () => {
                var details = new System.Collections.Generic.List<NameValue>();

                if (Resx.Settings.EnableAlcoholOptIn.ToBoolean())
                {
                    details.Add(new NameValue("alcohol_offers", "1"));
                }

                if (Resx.Settings.EnableTobaccoOptIn.ToBoolean())
                {
                    details.Add(new NameValue("tobacco_offers", "1"));
                }

                // Unlike the resubmit command, this shows no loading overlay; the banner is
                // dismissed after any alert and before the offers are refreshed.
                var message = await UserService.VerifyAge(true);
                if (!string.IsNullOrWhiteSpace(message))
                {
                    await PageDialogService.DisplayAlertAsync(Resx.Strings.AgeVerificationExceptionTitle, message, Resx.Strings.GlobalOkButton);
                }
                CloseBanner();

                await UpdateOffers(true);
            });

            ShowingRestrictedOffers = true;
        }

        ObservableCollection<Offer> _filteredOffers;
        /// <summary>
        /// List derived from Offers; it is replaced rather than edited in place, so every rebuild
        /// swaps the whole collection.
        /// </summary>
        public ObservableCollection<Offer> FilteredOffers
        {
            get => _filteredOffers;
            set
            {
                if (Equals(_filteredOffers, value))
                    return;

                _filteredOffers = value;
                // Raised together with FilteredOffers, so bindings on ShowNoOffers re-read it
                // whenever the list is swapped.
                OnPropertyChanged(nameof(ShowNoOffers));
                OnPropertyChanged(nameof(FilteredOffers));
            }
        }

        public bool AlcoholFilter
        {
            get => _alcoholFilter;
            set
            {
                // Returning early on an unchanged value avoids a preferences write and a full list
                // rebuild.
                if (_alcoholFilter == value)
                    return;

                SetProperty(ref _alcoholFilter, value);
                // Stored under the same key that the field initializer reads, so the choice
                // persists across app launches.
                Xamarin.Essentials.Preferences.Set("AlcoholFilter", value);

                // Before the first load Offers is null, so only the flag and the preference change
                // here; UpdateOffers builds the list later.
                if (Offers != null)
                {
                    // An offer is kept when it matches a category whose toggle is on. With
                    // AlcoholFilter true and TobaccoFilter false, a tobacco-only offer is dropped
                    // and an offer marked both alcohol and tobacco stays. OfType also drops null
                    // entries.
                    FilteredOffers = new ObservableCollection<Offer>(Offers.OfType<Offer>().Where(o => (o.AlcoholOffer == true && AlcoholFilter == true) || (o.TobaccoOffer == true && TobaccoFilter == true)));
                }
            }
        }
        /// <summary>
        /// Read when the instance is created; with no stored value it defaults to true, so alcohol
        /// offers show on first run.
        /// </summary>
        bool _alcoholFilter = Xamarin.Essentials.Preferences.Get("AlcoholFilter", true);

        public bool TobaccoFilter
        {
            get => _tobaccoFilter;
            set
            {
                if (_tobaccoFilter == value)
                    return;

                SetProperty(ref _tobaccoFilter, value);
                Xamarin.Essentials.Preferences.Set("TobaccoFilter", value);

                if (Offers != null)
                {
                    // Same predicate as in AlcoholFilter, evaluated after SetProperty has stored
                    // the new tobacco value.
                    FilteredOffers = new ObservableCollection<Offer>(Offers.OfType<Offer>().Where(o => (o.AlcoholOffer == true && AlcoholFilter == true) || (o.TobaccoOffer == true && TobaccoFilter == true)));
                }
            }
        }
        /// <summary>
        /// Defaults to true like the alcohol toggle, so both categories show until the user turns
        /// one off.
        /// </summary>
        bool _tobaccoFilter = Xamarin.Essentials.Preferences.Get("TobaccoFilter", true);

        /// <summary>
        /// Three columns on tablets and two on any other idiom; it raises no change notification,
        /// so a binding picks it up only when first evaluated.
        /// </summary>
        public int Columns
        {
            get
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    return 3;
                }

                return 2;
            }
        }

        void CloseBanner()
        {
            // Sent with this view model as the sender, so only subscribers registered for
            // RestrictedOffersViewModel with the exact "Close Banner" text receive it.
            MessagingCenter.Send(this, "Close Banner");
        }

        public override async Task UpdateOffers(bool showProgressHud = true, bool fromBackground = false)
        {
            // The base refresh runs first so that Offers holds the new data before the two filter
            // flags are applied to it.
            await base.UpdateOffers(showProgressHud, fromBackground);

            FilteredOffers = new ObservableCollection<Offer>(Offers.OfType<Offer>().Where(o => (o.AlcoholOffer == true && AlcoholFilter == true) || (o.TobaccoOffer == true && TobaccoFilter == true)));
        }

        /// <summary>
        /// async void, so navigation does not wait for the account fetch; the opt-in flags and the
        /// banner check run only after that fetch completes.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            await UserService.GetUserAccountInfo();

            // HasFlag tests single bits of the opt-in value. A value holding both Alcohol and
            // Tobacco sets both properties true, and a value holding neither sets both false.
            AlcoholOptedIn = UserService.AlcoholTobaccoOptIns.HasFlag(Helpers.OffersFilterFlag.Alcohol);
            TobaccoOptedIn = UserService.AlcoholTobaccoOptIns.HasFlag(Helpers.OffersFilterFlag.Tobacco);

            // if the user is opted in for neither and has no age verification stored, we want to display the banner
            var neverVerified = !(AlcoholOptedIn) && !(TobaccoOptedIn) && string.IsNullOrEmpty(UserService.AgeCheckerUuid);

            // IsNullOrEmpty treats a null uuid and an empty one alike as no stored verification,
            // and either opt-in alone is enough to skip the message.
            if (neverVerified)
            {
                MessagingCenter.Send(this, "Animate Banner");
            }
        }
    }
}
