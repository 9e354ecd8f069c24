/*
 * Builds and runs the app's side menu. The constructor creates the commands and builds the menu
 * list from the comma-separated HamburgerMenuItems setting. Building the list also selects its
 * first entry. NavigateCommand drives Prism navigation from a tapped HomeMenuItem, keeps
 * SelectedMenuItem in step, and restores the old selection when navigation fails. LogoutCommand
 * flushes offer tracking and clears offer timestamps before logging the user out. Depending on
 * LaunchDirectlyToHome, it then either stays in the app and broadcasts "UserLoggedOut" or resets
 * to the landing page.
 */
using System;
using Talsafen.Api;
using Prism.Commands;
using Xamarin.Forms;
using Talsafen.Models;
using Prism.Navigation;
using System.Collections.ObjectModel;
using Talsafen.Exceptions;
using Prism.Services;
using Talsafen.Services;
using Talsafen.Resx;
using Talsafen.Extensions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Essentials;
using Talsafen.Helpers;

namespace Talsafen.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for IsPresented. This setter and the others below return early on an equal
        /// value, so bindings only get PropertyChanged when something actually changes.
        /// </summary>
        bool _isPresented;
        public bool IsPresented
        {
            get { return _isPresented; }
            set
            {
                if (_isPresented == value)
                    return;

                _isPresented = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds the injected IKickbackApi instance itself; it is set once in the constructor and
        /// never replaced.
        /// </summary>
        public IKickbackApi IsLoggedInBinding { get; }

        IWalletService _walletService;

        /// <summary>
        /// Read from Settings.WalletEnabled on every get. No change notification is raised for it,
        /// so a binding only sees a new setting value when it reads the property again.
        /// </summary>
        public Boolean IsWalletVisible
        {
            get
            {
                return Settings.WalletEnabled.ToBoolean();
            }
        }

        IClubsService _clubsService;
        IOffersService _offersService;

        IUserDialogs _userDialogs;
        ICrashLog _crashLog;

        DelegateCommand _logoutCommand;
        public DelegateCommand LogoutCommand
        {
            get { return _logoutCommand; }
            private set
            {
                if (Equals(_logoutCommand, value))
                    return;

                _logoutCommand = value;
                OnPropertyChanged();
            }
        }

        DelegateCommand<HomeMenuItem> _navigateCommand;
        public DelegateCommand<HomeMenuItem> NavigateCommand
        {
            get { return _navigateCommand; }
            private set
            {
                if (Equals(NavigateCommand, value))
                    return;

                _navigateCommand = value;
                OnPropertyChanged();
            }
        }

        DelegateCommand _addToWalletCommand;
        public DelegateCommand AddToWalletCommand
        {
            get { return _addToWalletCommand; }
            private set
            {
                if (Equals(_addToWalletCommand, value))
                    return;

                _addToWalletCommand = value;
                OnPropertyChanged();
            }
        }

        IUserService _userService;

        /// <summary>
        /// The commands are created before MenuItems is assigned. BuildMenuItems also sets
        /// SelectedMenuItem to the first entry, so after construction Logout and Navigate always
        /// have a current selection to compare against.
        /// </summary>
        public MainViewModel(IKickbackApi kickbackApi, IUserDialogs userDialogs,
                             INavigationService navigationService, ICrashLog crashLog,
                             IPageDialogService pageDialogService, IDeviceService deviceService,
                             IUserService userService, IAnalyticsService analyticsService,
                             IWalletService walletService,
                             IClubsService clubsService,
                             IOffersService offersService) : base(navigationService, pageDialogService, deviceService, analyticsService)
        {
            IsLoggedInBinding = kickbackApi;
            _userService = userService;
            _walletService = walletService;
            _clubsService = clubsService;
            _offersService = offersService;

            _userDialogs = userDialogs;
            _crashLog = crashLog;

            // Logout returns a Task, so it is wrapped in an async lambda to fit the parameterless
            // DelegateCommand.
            LogoutCommand = new DelegateCommand(async () => await Logout());
            NavigateCommand = new DelegateCommand<HomeMenuItem>(Navigate);
            AddToWalletCommand = new DelegateCommand(AddToWallet);
            this.MenuItems = BuildMenuItems();

        }

        HomeMenuItem _selectedMenuItem;
        public HomeMenuItem SelectedMenuItem
        {
            get { return _selectedMenuItem; }
            set
            {
                if (Equals(_selectedMenuItem, value))
                    return;

                _selectedMenuItem = value;
                OnPropertyChanged();
            }
        }


        ObservableCollection<HomeMenuItem> _menuItems;

        public ObservableCollection<HomeMenuItem> MenuItems
        {
            get { return _menuItems; }
            set
            {
                if (Equals(MenuItems, value))
                    return;

                _menuItems = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Bound through AddToWalletCommand; the command itself only starts the wallet service
        /// call.
        /// </summary>
        async void AddToWallet()
        {
            await _walletService.AddCardToWallet();
        }

        /// <summary>
        /// Offer tracking is flushed before _userService.Logout runs, while the user is still
        /// identified. The return-to-start path depends on LaunchDirectlyToHome. When it is set,
        /// the app stays put and only navigates to the dashboard if the selected entry is not Home.
        /// When it is not set, the absolute "/navigation/landing" URI replaces the whole navigation
        /// stack.
        /// </summary>
        async Task Logout()
        {
            // before we log out, send the remaining data if we still have user identification data
            _offersService.TrackAllOffersNow();
            // The next member's offers and clips are fetched for her, not kept from this member.
            _offersService.LastOffersUpdate = _offersService.LastBybeOffersUpdate = DateTime.MinValue;

            _userService.Logout();
            // Stays null when LaunchDirectlyToHome is set and Home is already selected, because no
            // navigation happens then. The check at the end uses a null-conditional, so that case
            // ends without an exception.
            INavigationResult result = null;

            if (Settings.LaunchDirectlyToHome.ToBoolean())
            {
                if (SelectedMenuItem.Title != Strings.HomeTabTitle)
                {
                    result = await NavigationService.NavigateAsync("navigation/dashboard");
                }

                // Sent on the direct-to-home path whether or not navigation was needed, so
                // listeners learn of the logout in both cases.
                MessagingCenter.Send<object>(this, "UserLoggedOut");
            }
            else
            {
                result = await NavigationService.NavigateAsync("/navigation/landing");
            }

            IsPresented = false;

            // A failed Prism navigation is reported through the result rather than thrown.
            // Rethrowing it here surfaces the failure to whoever awaits Logout.
            if (result?.Exception != null)
            {
                throw result.Exception;
            }
        }

        /// <summary>
        /// The prompt's OnAction sets DevNotificationsEnabled straight from result.Ok, so Cancel
        /// turns crash notifications off as well as dismissing the prompt. Only OK triggers the
        /// immediate NotifyCrashLogsExist(false) check.
        /// </summary>
        public void PopUpDevMode()
        {
            _userDialogs.Prompt(new PromptConfig
            {
                Title = "Developer Notification:",
                Message = $"App Version : {AppInfo.Version}" + "\r\n" + "Will show crash reports on start up.",
                IsCancellable = true,
                MaxLength = 0,
                OkText = "OK show notifications",
                CancelText = "Cancel",
                OnAction = async result =>
                {
                    _crashLog.DevNotificationsEnabled = result.Ok;
                    // Quick check for crash logs
                    if (result.Ok)
                        _crashLog.NotifyCrashLogsExist(false);
                }
            });
        }

        /// <summary>
        /// Tapping the entry that is already selected closes the menu and does nothing else, unless
        /// the entry is modal. A modal entry such as Promo Code opens again on every tap.
        /// SelectedMenuItem is set before navigating, so the highlight moves at once.
        /// </summary>
        async void Navigate(HomeMenuItem menuItem)
        {
            if (menuItem == SelectedMenuItem && !menuItem.IsModal)
            {
                this.IsPresented = false;
                return;
            }

            // save the menu item so that it does not get reset
            var previousMenuItem = SelectedMenuItem;
            SelectedMenuItem = menuItem;

            // Any navigation id containing "qrCode" clears IsPresented before the navigation
            // starts, rather than leaving the menu state as it was.
            if (menuItem.NavigationId.Contains("qrCode"))
            {
                IsPresented = false;
            }

            if (menuItem.NavigationId.Contains("dashboard"))
            {
                // tell the tab page to switch over to the dashboard
                MessagingCenter.Send<object, int>(this, "ClickTabIndex", 0);
            }

            // Modal navigation is chosen by comparing the title with the localized promo code
            // string, not by reading menuItem.IsModal.
            bool useModalNavigation = menuItem.Title == Strings.PromoCodeMenuItem;

            var result = await NavigationService.NavigateAsync(menuItem.NavigationId, menuItem.NavigationParameters
                                                  , useModalNavigation:useModalNavigation);
            // A failed navigation selects the previous entry again, so tapping this one retries.
            if (!result.Success)
                SelectedMenuItem = previousMenuItem;

        }

        /// <summary>
        /// Each comma-separated name is trimmed and matched exactly and case-sensitively. Unknown
        /// names are skipped, order is kept, and a repeated name yields a repeated entry. For
        /// example, "Home, About,Foo" gives Home then About, with Home selected. At least one name
        /// must match: with none, menuResults[0] throws ArgumentOutOfRangeException on the empty
        /// collection.
        /// </summary>
        ObservableCollection<HomeMenuItem> BuildMenuItems()
        {
            string[] menuItems = Settings.HamburgerMenuItems.Split(',');

            ObservableCollection<HomeMenuItem> menuResults = new ObservableCollection<HomeMenuItem>();
            foreach (string menuItem in menuItems)
            {
                switch (menuItem.Trim())
                {
                    case "Home":
                        menuResults.Add(new HomeMenuItem
                        {
                            Title = Strings.HomeTabTitle,
                            Icon = "tab_home_icon",
                            NavigationId = "navigation/dashboard"
                        });
                        break;
                    // Entries that show external pages all navigate to "navigation/web". They pass
                    // the page address under "source" and the header text under "title", each
                    // taken from Settings and Strings.
                    case "About":
                        menuResults.Add(new HomeMenuItem
                        {
                            Title = Strings.AboutTabTitle,
                            Icon = "tab_about_icon",
                            NavigationId = "navigation/web",
                            NavigationParameters = new NavigationParameters
                            {
                                { "source", Settings.ExternalAboutUrl },
                                { "title", Strings.AboutTabTitle }
                            }
                        });
                        break;
                    case "Contact":
                        menuResults.Add(new HomeMenuItem
                        {
                            Title = Strings.ContactTabTitle,
                            Icon = "tab_contact_icon",
                            NavigationId = "navigation/web",
                            NavigationParameters = new NavigationParameters
                            {
                                { "source", Settings.ExternalContactUrl },
                                { "title", Strings.ContactTabTitle }
                            }
                        });
                        break;
                    case "Terms and Conditions":
                        menuResults.Add(new HomeMenuItem
                        {
                            Title = Strings.TermsTabTitle,
                            Icon = "tab_terms_icon",
                            NavigationId = "navigation/web",
                            NavigationParameters = new NavigationParameters
                            {
                                { "source", Settings.ExternalTermsUrl },
                                { "title", Strings.TermsTabTitle }
                            }
                        });
                        break;
                    // IsForLoggedInOnly is set on Transaction History, Promo Code, Profile and
                    // ClippedOffers; this method only stores the flag.
                    case "Transaction History":
                        menuResults.Add(new HomeMenuItem
                        {
                            Title = Strings.TransactionHistoryTitle,
                            Icon = "tab_transaction_history_icon",
                            NavigationId = "navigation/transactionHistory",
                            IsForLoggedInOnly = true
                        });
                        break;
                    // Navigates to "promoCodePopup" rather than a "navigation/..." path and is
                    // marked IsModal. Together with the title check in Navigate, this makes it
                    // open modally and reopen on repeated taps.
                    case "Promo Code":
                        menuResults.Add(new HomeMenuItem
                        {
                            Title = Strings.PromoCodeMenuItem,
                            Icon = "tab_promo_code_icon",
                            NavigationId = "promoCodePopup",
                            IsForLoggedInOnly = true,
                            IsModal = true
                        });
                        break;
                    case "Profile":
                        menuResults.Add(new HomeMenuItem
                        {
                            Title = Strings.ProfilePageTitle,
                            Icon = "tab_profile_icon",
                            NavigationId = "navigation/profile",
                            IsForLoggedInOnly = true
                        });
                        break;
                    case "Find Locations":
                        menuResults.Add(new HomeMenuItem
                        {
                            Title = Strings.LocationsTitle,
                            Icon = "tab_location_icon",
                            NavigationId = "navigation/locations"
                        });
                        break;
                    // With HasMultipleDeliveryOptions set, Delivery opens the app's own delivery
                    // page. Otherwise it opens DeliveryUrl in the web page. Each branch ends with
                    // its own break.
                    case "Delivery":
                        if (Settings.HasMultipleDeliveryOptions.ToBoolean())
                        {
                            menuResults.Add(new HomeMenuItem
                            {
                                Title = Strings.DeliveryTabTitle,
                                Icon = "tab_delivery_icon",
                                NavigationId = "navigation/delivery"
                            });
                            break;
                        }
                        else
                        {
                            menuResults.Add(new HomeMenuItem
                            {
                                Title = Strings.DeliveryTabTitle,
                                Icon = "tab_delivery_icon",
                                NavigationId = "navigation/web",
                                NavigationParameters = new NavigationParameters
                                {
                                    { "source", Settings.DeliveryUrl },
                                    { "title", Strings.DeliveryTabTitle }
                                }
                            });
                            break;
                        }

                    case "Payment":
                        menuResults.Add(new HomeMenuItem
                        {
                            Title = Strings.PaymentTabTitle,
                            Icon = "tab_payment_icon",
                            NavigationId = "navigation/payment"
                        });
                        break;
                    case "Custom 1":
                        menuResults.Add(new HomeMenuItem
                        {
                            Title = Strings.CustomDestination1Title,
                            Icon = "tab_custom_1_icon",
                            NavigationId = "navigation/web",
                            NavigationParameters = new NavigationParameters
                            {
                                { "source", Settings.CustomDestination1Url },
                                { "title", Strings.CustomDestination1Title }
                            }
                        });
                        break;
                    case "Custom 2":
                        menuResults.Add(new HomeMenuItem
                        {
                            Title = Strings.CustomDestination2Title,
                            Icon = "tab_custom_2_icon",
                            NavigationId = "navigation/web",
                            NavigationParameters = new NavigationParameters
                            {
                                { "source", Settings.CustomDestination2Url },
                                { "title", Strings.CustomDestination2Title }
                            }
                        });
                        break;
                    case "Custom 3":
                        menuResults.Add(new HomeMenuItem
                        {
                            Title = Strings.CustomDestination3Title,
                            Icon = "tab_custom_3_icon",
                            NavigationId = "navigation/web",
                            NavigationParameters = new NavigationParameters
                            {
                                { "source", Settings.CustomDestination3Url },
                                { "title", Strings.CustomDestination3Title }
                            }
                        });
                        break;
                    // Reuses the offers page with OFFERS_FILTER set to OffersFilterFlag.Clipped,
                    // so the same destination shows only clipped offers.
                    case "ClippedOffers":
                        menuResults.Add(new HomeMenuItem
                        {
                            Title = Strings.ClippedOffersTitle,
                            Icon = "tab_clipped_offers_icon",
                            NavigationId = "navigation/offers",
                            NavigationParameters = new NavigationParameters
                            {
                                { "OFFERS_FILTER", OffersFilterFlag.Clipped }
                            },
                            IsForLoggedInOnly = true
                        });
                        break;
                    case "CatalogOffers":
                        menuResults.Add(new HomeMenuItem
                        {
                            Title = Strings.CatalogOffersTitle,
                            Icon = "tab_offers_icon",
                            NavigationId = "navigation/catalogOffersPage"
                        });
                        break;
                    default:
                        break;
                }
            }
            // Selecting the first entry here gives SelectedMenuItem its starting value. Logout
            // reads its Title and Navigate compares against it.
            SelectedMenuItem = menuResults[0];
            return menuResults;
        }
    }
}
