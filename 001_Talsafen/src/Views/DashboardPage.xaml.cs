/*
 * Builds the dashboard's bottom tab bar at runtime from the comma-separated tab names in
 * Settings.TabBarTabs. It also switches tabs when other code requests it, and adjusts the selected
 * tab's content margin when the tab view is resized. When a DashboardViewModel becomes the binding
 * context, each recognised name resolves a view model from the Prism container. That view model is
 * appended to the dashboard view model's TabViewModels and paired with a new TabViewItem whose
 * content view is bound to it. While the page is showing, "ClickTabIndex" messages carry a tab
 * index that selects that tab after popping the navigation stack back to this page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.UI.Views;
using Prism.Ioc;
using Prism.Navigation;
using Talsafen.Extensions;
using Talsafen.Resx;

namespace Talsafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardPage : ContentPage
    {
        /// <summary>
        /// Kept from the constructor for the Promo Code tab, whose tap command opens a popup
        /// instead of showing content.
        /// </summary>
        private INavigationService _navigationService;

        public DashboardPage(INavigationService navigationService)
        {
            // InitializeComponent must run first because it creates the TabView element that later
            // methods fill and read.
            InitializeComponent();

            _navigationService = navigationService;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Tabs are built only for a DashboardViewModel context, because its TabViewModels list
            // receives one entry per tab; any other context, or null, leaves the tab bar
            // untouched.
            if (!(BindingContext is ViewModels.DashboardViewModel vm))
                return;

            // Settings.TabBarTabs must not be null, since Split is called on it directly. An empty
            // value yields a single empty name that matches no case, so no tabs are added.
            string[] tabs = Settings.TabBarTabs.Split(',');
            // View models come from the application-wide Prism container rather than from
            // constructor injection, so each tab's view model is resolved with whatever
            // dependencies the container has registered.
            var container = Prism.PrismApplicationBase.Current.Container;

            // Tabs appear in the order the names are listed. For example, "Home, Profile,About"
            // gives Home, Profile, About at indexes 0, 1 and 2. A name listed twice produces two
            // tabs.
            foreach (string tab in tabs)
            {
                // Names are trimmed, so spaces after commas are tolerated, but matching stays
                // case-sensitive and exact. There is no default branch, so an unknown name such as
                // "home" or "Settings" is skipped without adding a tab or a view model. Every
                // matched case adds exactly one view model entry and one TabViewItem, so positions
                // in TabViewModels and TabItems stay aligned.
                switch (tab.Trim())
                {
                    case "Home":
                        ViewModels.HomeViewModel homeVM = container.Resolve<ViewModels.HomeViewModel>();
                        vm.TabViewModels.Add(homeVM);

                        TabView.TabItems.Add(new TabViewItem
                        {
                            Text = Strings.HomeTabTitle,
                            Icon = "tab_home_icon",
                            Content = new Views.HomeView { BindingContext = homeVM },
                            ControlTemplate = new ControlTemplate(typeof(Talsafen.Controls.KBTabViewItem))
                        });
                        break;
                    case "About":
                        ViewModels.WebViewModel aboutVM = container.Resolve<ViewModels.WebViewModel>();
                        // Source and Title are set before the view model is added and bound, so
                        // the web view receives its address and heading from settings rather than
                        // from the shared WebViewModel type. The Contact, Terms, Delivery and
                        // Custom cases follow the same pattern with their own settings.
                        aboutVM.Source = Settings.ExternalAboutUrl;
                        aboutVM.Title = Strings.AboutTabTitle;
                        vm.TabViewModels.Add(aboutVM);

                        TabView.TabItems.Add(new TabViewItem
                        {
                            Text = Strings.AboutTabTitle,
                            Icon = "tab_about_icon",
                            Content = new Views.KBWebView { BindingContext = aboutVM },
                            ControlTemplate = new ControlTemplate(typeof(Talsafen.Controls.KBTabViewItem))
                        });
                        break;
                    case "Contact":
                        ViewModels.WebViewModel contactVM = container.Resolve<ViewModels.WebViewModel>();
                        contactVM.Source = Settings.ExternalContactUrl;
                        contactVM.Title = Strings.ContactTabTitle;
                        vm.TabViewModels.Add(contactVM);

                        TabView.TabItems.Add(new TabViewItem
                        {
                            Text = Strings.ContactTabTitle,
                            Icon = "tab_contact_icon",
                            Content = new Views.KBWebView { BindingContext = contactVM },
                            ControlTemplate = new ControlTemplate(typeof(Talsafen.Controls.KBTabViewItem))
                        });
                        break;
                    case "Terms and Conditions":
                        ViewModels.WebViewModel termsVM = container.Resolve<ViewModels.WebViewModel>();
                        termsVM.Source = Settings.ExternalTermsUrl;
                        termsVM.Title = Strings.TermsTabTitle;
                        vm.TabViewModels.Add(termsVM);

                        TabView.TabItems.Add(new TabViewItem
                        {
                            Text = Strings.TermsTabTitle,
                            Icon = "tab_terms_icon",
                            Content = new Views.KBWebView { BindingContext = termsVM },
                            ControlTemplate = new ControlTemplate(typeof(Talsafen.Controls.KBTabViewItem))
                        });
                        break;
                    case "Transaction History":
                        ViewModels.TransactionHistoryViewModel transactionHistoryVM = container.Resolve<ViewModels.TransactionHistoryViewModel>();
                        vm.TabViewModels.Add(transactionHistoryVM);

                        TabView.TabItems.Add(new TabViewItem
                        {
                            Text = Strings.TransactionHistoryTitle,
                            Icon = "tab_transaction_history_icon",
                            Content = new Views.TransactionHistoryView { BindingContext = transactionHistoryVM },
                            ControlTemplate = new ControlTemplate(typeof(Talsafen.Controls.KBTabViewItem))
                        });
                        break;
                    case "Profile":
                        ViewModels.ProfileViewModel profileVM = container.Resolve<ViewModels.ProfileViewModel>();
                        vm.TabViewModels.Add(profileVM);

                        TabView.TabItems.Add(new TabViewItem
                        {
                            Text = Strings.ProfilePageTitle,
                            Icon = "tab_profile_icon",
                            Content = new Views.ProfileView { BindingContext = profileVM },
                            ControlTemplate = new ControlTemplate(typeof(Talsafen.Controls.KBTabViewItem))
                        });
                        break;
                    case "Find Locations":
                        ViewModels.LocationsViewModel locationsVM = container.Resolve<ViewModels.LocationsViewModel>();
                        vm.TabViewModels.Add(locationsVM);

                        TabView.TabItems.Add(new TabViewItem
                        {
                            Text = Strings.LocationsTitle,
                            Icon = "tab_location_icon",
                            Content = new Views.LocationsView { BindingContext = locationsVM },
                            ControlTemplate = new ControlTemplate(typeof(Talsafen.Controls.KBTabViewItem))
                        });
                        break;
                    case "Delivery":
                        // The Delivery tab's label, icon and template are fixed, but its content
                        // depends on a setting, so the item is built first and its Content is
                        // filled in by one of the two branches.
                        TabViewItem deliveryTab = new TabViewItem
                        {
                            Text = Strings.DeliveryTabTitle,
                            Icon = "tab_delivery_icon",
                            ControlTemplate = new ControlTemplate(typeof(Talsafen.Controls.KBTabViewItem))
                        };

                        // When the setting converts to true, a native DeliveryView with its own
                        // view model is used. Otherwise delivery is shown as a web page at
                        // Settings.DeliveryUrl. Either branch adds one view model, keeping the
                        // lists aligned.
                        if (Settings.HasMultipleDeliveryOptions.ToBoolean())
                        {
                            ViewModels.DeliveryViewModel deliveryVM = container.Resolve<ViewModels.DeliveryViewModel>();
                            vm.TabViewModels.Add(deliveryVM);
                            deliveryTab.Content = new Views.DeliveryView { BindingContext = deliveryVM };
                        }
                        else
                        {
                            ViewModels.WebViewModel deliveryVM = container.Resolve<ViewModels.WebViewModel>();
                            deliveryVM.Source = Settings.DeliveryUrl;
                            deliveryVM.Title = Strings.DeliveryTabTitle;
                            vm.TabViewModels.Add(deliveryVM);
                            deliveryTab.Content = new Views.KBWebView { BindingContext = deliveryVM };
                        }

                        TabView.TabItems.Add(deliveryTab);
                        break;
                    case "Payment":
                        ViewModels.PaymentViewModel paymentVM = container.Resolve<ViewModels.PaymentViewModel>();
                        vm.TabViewModels.Add(paymentVM);

                        TabView.TabItems.Add(new TabViewItem
                        {
                            Text = Strings.PaymentTabTitle,
                            Icon = "tab_payment_icon",
                            Content = new Views.PaymentView { BindingContext = paymentVM },
                            ControlTemplate = new ControlTemplate(typeof(Talsafen.Controls.KBTabViewItem))
                        });
                        break;
                    case "Custom 1":
                        ViewModels.WebViewModel custom1VM = container.Resolve<ViewModels.WebViewModel>();
                        custom1VM.Source = Settings.CustomDestination1Url;
                        custom1VM.Title = Strings.CustomDestination1Title;
                        vm.TabViewModels.Add(custom1VM);

                        TabView.TabItems.Add(new TabViewItem
                        {
                            Text = Strings.CustomDestination1Title,
                            Icon = "tab_custom_1_icon",
                            Content = new Views.KBWebView { BindingContext = custom1VM },
                            ControlTemplate = new ControlTemplate(typeof(Talsafen.Controls.KBTabViewItem))
                        });
                        break;
                    case "Custom 2":
                        ViewModels.WebViewModel custom2VM = container.Resolve<ViewModels.WebViewModel>();
                        custom2VM.Source = Settings.CustomDestination2Url;
                        custom2VM.Title = Strings.CustomDestination2Title;
                        vm.TabViewModels.Add(custom2VM);

                        TabView.TabItems.Add(new TabViewItem
                        {
                            Text = Strings.CustomDestination2Title,
                            Icon = "tab_custom_2_icon",
                            Content = new Views.KBWebView { BindingContext = custom2VM },
                            ControlTemplate = new ControlTemplate(typeof(Talsafen.Controls.KBTabViewItem))
                        });
                        break;
                    case "Custom 3":
                        ViewModels.WebViewModel custom3VM = container.Resolve<ViewModels.WebViewModel>();
                        custom3VM.Source = Settings.CustomDestination3Url;
                        custom3VM.Title = Strings.CustomDestination3Title;
                        vm.TabViewModels.Add(custom3VM);

                        TabView.TabItems.Add(new TabViewItem
                        {
                            Text = Strings.CustomDestination3Title,
                            Icon = "tab_custom_3_icon",
                            Content = new Views.KBWebView { BindingContext = custom3VM },
                            ControlTemplate = new ControlTemplate(typeof(Talsafen.Controls.KBTabViewItem))
                        });
                        break;
                    case "Promo Code":
                        {
                            // The Promo Code tab has no content or view model, but a null
                            // placeholder is still added so later tabs keep the same index in
                            // TabViewModels as in TabItems. Code reading TabViewModels must expect
                            // this null entry.
                            vm.TabViewModels.Add(null);

                            TabViewItem promoCodeTab = new TabViewItem
                            {
                                Text = Strings.PromoCodeMenuItem,
                                Icon = "tab_promo_code_icon",
                                TapCommand = new Command(() =>
                                {
                                    // The tap opens the "promoCodePopup" route with no parameters.
                                    // The returned task is discarded, so the command fires and
                                    // does not wait for navigation or observe its failures.
                                    _ = _navigationService.NavigateAsync("promoCodePopup", null, true, true);
                                }),
                                ControlTemplate = new ControlTemplate(typeof(Talsafen.Controls.KBTabViewItem))
                            };

                            TabView.TabItems.Add(promoCodeTab);
                            break;
                        }
                    case "ClippedOffers":
                        {
                            ViewModels.OffersViewModel offersVM = container.Resolve<ViewModels.OffersViewModel>();
                            // The same OffersViewModel type is reused here with ShowingClipped set
                            // before binding, so this tab lists clipped offers.
                            offersVM.ShowingClipped = true;
                            vm.TabViewModels.Add(offersVM);

                            TabView.TabItems.Add(new TabViewItem
                            {
                                Text = Strings.ClippedOffersTitle,
                                Icon = "tab_clipped_offers_icon",
                                Content = new Views.OffersView { BindingContext = offersVM },
                                ControlTemplate = new ControlTemplate(typeof(Talsafen.Controls.KBTabViewItem))
                            });
                            break;
                        }
                    case "QR Code Scanner":
                        {
                            ViewModels.QRCodeScannerViewModel qrScannerVM = container.Resolve<ViewModels.QRCodeScannerViewModel>();
                            vm.TabViewModels.Add(qrScannerVM);

                            TabView.TabItems.Add(new TabViewItem
                            {
                                Text = Strings.QRCodeScannerPageTitle,
                                Icon = "tab_qr_code_icon",
                                Content = new Views.QRCodeScannerView { BindingContext = qrScannerVM },
                                ControlTemplate = new ControlTemplate(typeof(Talsafen.Controls.KBTabViewItem))
                            });
                            break;
                        }
                    case "CatalogOffers":
                        {
                            ViewModels.CatalogOffersViewModel catalogOffersVM = container.Resolve<ViewModels.CatalogOffersViewModel>();
                            vm.TabViewModels.Add(catalogOffersVM);

                            TabView.TabItems.Add(new TabViewItem
                            {
                                Text = Strings.CatalogOffersTitle,
                                Icon = "tab_offers_icon",
                                Content = new Views.CatalogOffersView { BindingContext = catalogOffersVM },
                                ControlTemplate = new ControlTemplate(typeof(Talsafen.Controls.KBTabViewItem))
                            });
                            break;
                        }
                }
            }
        }

        protected override void OnAppearing()
        {
            // Subscribing only while the page is visible means "ClickTabIndex" messages sent while
            // it is hidden are not received. The subscription accepts an int payload from a sender
            // of any type.
            MessagingCenter.Subscribe<object, int>(this, "ClickTabIndex", SetTabIndexAndPopToRoot);
        }

        protected void SetTabIndexAndPopToRoot(object sender, int index)
        {
            // An index equal to or beyond the tab count is ignored. With three tabs, index 3 does
            // nothing, while index 1 continues to the steps below.
            if (TabView.TabItems.Count <= index)
            {
                return;
            }

            // Pages pushed on top of the dashboard are popped first so the requested tab is
            // actually visible. The pop is not awaited, so the tab selection below happens while
            // the pop is still under way.
            if (Navigation.NavigationStack.Count > 1)
            {
                _ = Navigation.PopToRootAsync();
            }

            // SelectedIndex is assigned only when it differs from the current selection, so
            // requesting the tab already shown only pops back to the root.
            if (TabView.SelectedIndex != index)
            {
                TabView.SelectedIndex = index;
            }
        }

        protected override void OnDisappearing()
        {
            // Removes the subscription made in OnAppearing, so a hidden dashboard no longer
            // switches tabs in response to messages.
            MessagingCenter.Unsubscribe<object, int>(this, "ClickTabIndex");
        }

        /// <summary>
        /// Static, so the margin is computed once, by the first dashboard instance to be resized
        /// with tabs present. Every later instance reuses that value even if its own strip height
        /// differs.
        /// </summary>
        private static Thickness? _tabMargin;

        /// <summary>
        /// Runs on every size change of the tab view that raises it. Only the currently selected
        /// tab's content is adjusted, so other tabs get the margin only after they are selected and
        /// another resize occurs.
        /// </summary>
        private void TabView_SizeChanged(object sender, EventArgs e)
        {
            if (sender is TabView thisTabView)
            {
                // The null-conditional Count makes a missing TabItems collection compare as false,
                // so an empty or missing tab list skips all the work.
                if (thisTabView.TabItems?.Count > 0)
                {
                    if (!_tabMargin.HasValue)
                    {
                        // The bottom margin is the strip height minus 49. For example, a
                        // TabStripHeight of 60 gives a bottom margin of 11, and 49 gives 0. A
                        // strip shorter than 49 gives a negative bottom margin.
                        _tabMargin = new Thickness(0, 0, 0, thisTabView.TabStripHeight - 49);
                    }

                    // A negative SelectedIndex means no tab is selected, so there is no content to
                    // adjust and indexing TabItems is avoided.
                    if (thisTabView.SelectedIndex >= 0)
                    {
                        TabViewItem selectedTabItem = thisTabView.TabItems[thisTabView.SelectedIndex];
                        
                        // The check is a null test. A tab whose content has not been created yet
                        // is skipped.
                        if (selectedTabItem.CurrentContent is object)
                        {
                            selectedTabItem.CurrentContent.Margin = _tabMargin.Value;
                            // Layout is called straight after the margin change, so the content is
                            // re-laid out within the tab item's current bounds with the new margin
                            // applied.
                            selectedTabItem.CurrentContent.Layout(selectedTabItem.Bounds);
                        }
                    }
                }
            }
        }
    }
}
