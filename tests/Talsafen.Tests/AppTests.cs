using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Microsoft.Extensions.DependencyInjection;
using Prism.Navigation;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Talsafen.Droid;
using Talsafen.Helpers;
using Talsafen.Models;
using Talsafen.Resx;
using Talsafen.Services;
using Talsafen.ViewModels;
using Talsafen.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;
using static Talsafen.Tests.AppHost;

namespace Talsafen.Tests
{
    // The program's start and its registered routes (issue 12).
    [Collection("app")]
    public class StartTests
    {
        /// <summary>
        /// The one AppHost that xUnit builds for the "app" collection and hands to each test class;
        /// whatever server or device state a test leaves behind is what the next test starts from.
        /// </summary>
        readonly AppHost _host;
        public StartTests(AppHost host) => _host = host;

        [Fact]
        public Task LauncherActivityLandsOnTheLandingPage() => _host.OnMain(async () =>
        {
            // Launch finishes every running activity before it starts the launcher, so
            // Assert.Single sees only the activity this launch created, failing on none or on two.
            await _host.Launch();
            Assert.IsType<MainActivity>(Assert.Single(AndroidHost.Activities));
            // Top is the page on top of this NavigationPage, so its binding context shows which
            // view model the landing page got.
            Assert.IsType<NavigationPage>(_host.App.MainPage);
            Assert.IsType<LandingViewModel>(Top.BindingContext);
        });

        /// <summary>
        /// Each registered route with the page type it must open and the view model that page must
        /// be bound to; the navigation route has no view model of its own, so its binding is not
        /// checked.
        /// </summary>
        static readonly (string Route, Type Page, Type Vm)[] Routes =
        {
            ("navigation", typeof(NavigationPage), null), ("main", typeof(MainPage), typeof(MainViewModel)),
            ("dashboard", typeof(DashboardPage), typeof(DashboardViewModel)), ("landing", typeof(LandingPage), typeof(LandingViewModel)),
            ("login", typeof(LoginPage), typeof(LoginViewModel)), ("enrollment", typeof(EnrollmentPage), typeof(EnrollmentViewModel)),
            ("splash", typeof(SplashPage), typeof(SplashViewModel)), ("web", typeof(WebPage), typeof(WebViewModel)),
            ("webPopup", typeof(WebPopupPage), typeof(WebViewModel)), ("lightPopup", typeof(LightInfoPopupPage), typeof(LightInfoPopUpViewModel)),
            ("popup", typeof(PopupKbPage), typeof(PopupViewModel)), ("promoCodePopup", typeof(PromoCodePopupPage), typeof(PromoCodePopupViewModel)),
            ("locations", typeof(LocationsPage), typeof(LocationsViewModel)), ("profile", typeof(ProfilePage), typeof(ProfileViewModel)),
            ("transactionHistory", typeof(TransactionHistoryPage), typeof(TransactionHistoryViewModel)), ("delivery", typeof(DeliveryPage), typeof(DeliveryViewModel)),
            ("payment", typeof(PaymentPage), typeof(PaymentViewModel)), ("offers", typeof(OffersPage), typeof(OffersViewModel)),
            ("catalogOffersPage", typeof(CatalogOffersPage), typeof(CatalogOffersViewModel)), ("home", typeof(HomePage), typeof(HomeViewModel)),
            ("offerDetails", typeof(OfferDetailsPage), typeof(OfferDetailsViewModel)), ("clubDetails", typeof(ClubDetailsPage), typeof(ClubDetailsViewModel)),
            ("qrCode", typeof(QRCodeScannerPage), typeof(QRCodeScannerViewModel)), ("wallet", typeof(WalletPopupPage), typeof(WalletViewModel)),
            ("barcode", typeof(BarcodePage), typeof(BarcodeViewModel)), ("tutorialPopup", typeof(TutorialPopupPage), typeof(TutorialPopupViewModel)),
            ("about", typeof(AboutPage), typeof(AboutViewModel)),
        };

        [Fact]
        public Task EveryRegisteredRouteOpensItsPageWithItsViewModel() => _host.OnMain(async () =>
        {
            await _host.SignIn();
            // Signing in loads the home tab's offers, and the first one with an Id becomes the
            // offer passed to the offer-details route.
            var offer = (await _host.HomeOffers()).First(o => !string.IsNullOrEmpty(o.Id));
            var clubs = _host.Resolve<IClubsService>();
            // Fills clubs.Clubs for Pat before the loop; with no clubs, First would throw while
            // the parameters are built.
            await clubs.UpdateClubs(Pat);
            foreach (var (route, pageType, vmType) in Routes)
            {
                var ps = new NavigationParameters { { "offer", offer }, { "club", clubs.Clubs.First() },
                    { "destination", Strings.EnrollSubmitButton }, { "popup", new PopUpArgs("Title", "Message") }, { "source", _host.Url + "/pages/about" } };
                // The leading slash makes Prism navigation absolute and resets the stack:
                // "profile" becomes /navigation/profile, "navigation" gets the landing page as its
                // child, "main" opens /main/navigation/dashboard, and a popup page type such as
                // PromoCodePopupPage is pushed by its bare route over whatever is showing.
                var path = route == "navigation" ? "/navigation/landing" : route == "main" ? "/main/navigation/dashboard"
                    : typeof(PopupPage).IsAssignableFrom(pageType) ? route : "/navigation/" + route;
                await _host.Go(path, ps);
                Page page = null;
                // Searches the main page, its modal stack and the popup stack, each with its
                // descendant pages, so a page inside a navigation or tabbed page is found; the
                // match is on the exact type, the wait lasts 3 seconds and its failure names the
                // route.
                await Until(() => (page = new[] { _host.App.MainPage }.Concat(_host.App.MainPage.Navigation.ModalStack).Concat(PopupNavigation.Instance.PopupStack)
                    .SelectMany(p => new[] { p }.Concat(p.Descendants().OfType<Page>())).FirstOrDefault(p => p.GetType() == pageType)) != null, 3000, () => route);
                // The view model type must match exactly, so a subclass would fail, and the
                // message shows what the page was bound to instead.
                if (vmType != null) Assert.True(page.BindingContext?.GetType() == vmType, route + " bound " + page.BindingContext);
                // Waiting for the dashboard lets that automatic move finish before the next route
                // is opened.
                if (route is "navigation" or "landing" or "splash") await Until(() => Top is DashboardPage); // a saved member goes on to the dashboard
                // Popups sit on their own stack above later pages, so they are cleared before the
                // next route is searched for.
                if (PopupNavigation.Instance.PopupStack.Count > 0) await PopupNavigation.Instance.PopAllAsync(false);
            }
        });
    }

    // The Android head's own rules (issue 11).
    [Collection("app")]
    public class AndroidHeadTests
    {
        readonly AppHost _host;
        public AndroidHeadTests(AppHost host) => _host = host;

        [Fact]
        public Task IntentExtrasReachTheDeepLinkService() => _host.OnMain(async () =>
        {
            await _host.Launch();
            // The app receives this link url-escaped in the link parameter of an outer URL, and
            // the service must give back this inner link, whose club_id query is the only source
            // of club 2.
            var link = "https://talsafen.app/clubs?club_id=2";
            AndroidHost.StartActivity(new Intent(AndroidHost.AppContext, typeof(MainActivity)).AddFlags(ActivityFlags.ClearTop)
                .PutExtra("deeplink", "https://open.talsafen.app/?link=" + Uri.EscapeDataString(link))
                .PutExtra("offer_id", "101").PutExtra("promo_code", "WELCOME10"));
            await Until(() => Top is LandingPage);
            var dl = _host.Resolve<IDeepLinkService>();
            Assert.Equal(link, dl.DeepLink);
            // Offer 101 and promo WELCOME10 come from their own extras, while club 2 comes only
            // from the link.
            Assert.Equal(("2", "101", "WELCOME10"), (dl.ClubId, dl.OfferId, dl.PromoCode));
            Assert.True(dl.ShouldNavigateToClub && dl.ShouldNavigateToOffer && dl.ShouldNavigateToPromo);

            // A second start carrying only a club_id extra; the offer and promo flags set by the
            // first start must not carry over to it.
            AndroidHost.StartActivity(new Intent(AndroidHost.AppContext, typeof(MainActivity)).AddFlags(ActivityFlags.ClearTop).PutExtra("club_id", "1"));
            await Until(() => Top is LandingPage);
            // Resolved again after the second start, so the check reads the instance the container
            // holds now.
            dl = _host.Resolve<IDeepLinkService>();
            Assert.Equal("1", dl.ClubId);
            Assert.False(dl.ShouldNavigateToOffer || dl.ShouldNavigateToPromo);
        });

        [Fact]
        public Task BackOnTheDashboardGoesToTheHomeTabThenLeaves() => _host.OnMain(async () =>
        {
            await _host.SignIn();
            // Captured before the back presses, so IsFinishing is read on the activity that showed
            // the dashboard.
            var activity = AndroidHost.CurrentActivity;
            var dashboard = (DashboardViewModel)Top.BindingContext;
            // Selects the last tab, e.g. index 3 with four tabs, so the first back press has a tab
            // other than home to leave.
            dashboard.SelectedIndex = dashboard.TabViewModels.Count - 1;
            // The first press returns to the home tab at index 0 and leaves the activity running;
            // only the second press, made on the home tab, finishes it.
            AndroidHost.Back();
            await Until(() => dashboard.SelectedIndex == 0);
            Assert.IsType<HomeViewModel>(dashboard.CurrentTabViewModel);
            Assert.False(activity.IsFinishing);
            AndroidHost.Back();
            await Until(() => activity.IsFinishing);
        });

        [Fact]
        public Task PushMessageBecomesANotificationThatOpensItsDeepLink() => _host.OnMain(async () =>
        {
            await _host.Launch();
            // A message with both a data part (promo_code, offer_id) and a notification part
            // (title Bonus, text 100 points for you).
            AndroidHost.DeliverMessage(new Firebase.Messaging.RemoteMessage(new Dictionary<string, string> { ["promo_code"] = "BONUS100", ["offer_id"] = "102" }, "Bonus", "100 points for you"));
            var n = Assert.Single(AndroidHost.Notifications);
            Assert.Equal(("Bonus", "100 points for you", "default_notification_channel"), (n.Title, n.Text, n.ChannelId));
            // The notification's intent opens MainActivity and carries the message's data as
            // string extras.
            Assert.Equal(typeof(MainActivity), n.ContentIntent.Intent.ComponentType);
            Assert.Equal("BONUS100", n.ContentIntent.Intent.GetStringExtra("promo_code"));

            AndroidHost.Tap(n);
            // A single activity after the tap means the tap did not leave a second activity
            // running.
            await Until(() => Top is LandingPage && AndroidHost.Activities.Count == 1);
            var dl = _host.Resolve<IDeepLinkService>();
            Assert.Equal(("BONUS100", "102"), (dl.PromoCode, dl.OfferId));
            // Tapping the notification also removes it from the list.
            Assert.Empty(AndroidHost.Notifications);

            // Of two messages, the notification shown opens with the later one's data; a data-only message shows one too (issue 32).
            AndroidHost.DeliverMessage(new Firebase.Messaging.RemoteMessage(new Dictionary<string, string> { ["offer_id"] = "103" }, "Offer", "A new offer"));
            // A data-only message with no title or text; after both messages exactly one
            // notification must be listed, and tapping it must yield offer 104, the later
            // message's data, not 103.
            AndroidHost.DeliverMessage(new Firebase.Messaging.RemoteMessage(new Dictionary<string, string> { ["offer_id"] = "104" }));
            AndroidHost.Tap(Assert.Single(AndroidHost.Notifications));
            await Until(() => Top is LandingPage && _host.Resolve<IDeepLinkService>().OfferId == "104");
        });

        [Fact]
        public Task CrashLogIsReportedOnTheNextStartUntilDeleted() => _host.OnMain(async () =>
        {
            await _host.Launch();
            var log = _host.Resolve<Exceptions.ICrashLog>();
            log.DevNotificationsEnabled = true;
            // Calls the unhandled-exception handler directly with IsTerminating true, so a crash
            // is recorded without anything actually being thrown.
            log.CurrentDomainOnUnhandledException(this, new UnhandledExceptionEventArgs(new InvalidOperationException("boom"), true));
            var dialogs = (Acr.UserDialogs.UserDialogsStandIn)Acr.UserDialogs.UserDialogs.Instance;
            // Starting MainActivity again stands for the next start; the wait is for a pending
            // dialog whose OK button reads Delete Logs.
            AndroidHost.StartActivity(new Intent(AndroidHost.AppContext, typeof(MainActivity)).AddFlags(ActivityFlags.ClearTop));
            await Until(() => dialogs.Pending?.OkText == "Delete Logs");
            // Answers with Delete Logs; one more start must then leave no dialog pending, since
            // the log is gone.
            Assert.True(dialogs.Answer("Delete Logs"));
            AndroidHost.StartActivity(new Intent(AndroidHost.AppContext, typeof(MainActivity)).AddFlags(ActivityFlags.ClearTop));
            await Until(() => Top is LandingPage);
            Assert.Empty(dialogs.PendingDialogs);
        });
    }

    // The screens' rules through the app's services against the stand-in server (issue 8).
    [Collection("app")]
    public class ScreenRuleTests
    {
        readonly AppHost _host;
        public ScreenRuleTests(AppHost host) => _host = host;

        TalsafenServer.Member Member(string card) => _host.Server.Services.GetRequiredService<TalsafenServer.Store>().ByCard(card);

        [Fact]
        public Task EnrolmentFieldsAreValidated() => _host.OnMain(async () =>
        {
            await _host.Launch();
            var vm = (EnrollmentViewModel)(await _host.Go("enrollment")).BindingContext;
            vm.FirstName.Value = "Pat";
            vm.LastName.Value = "Tester";
            // An email with no @ and a two-digit zip must both get error text, while the valid
            // first name gets none.
            vm.Email.Value = "not-an-email";
            vm.Zip.Value = "12";
            vm.ValidateAllFields();
            Assert.True(vm.HasErrors);
            Assert.NotNull(vm.Email.ErrorText);
            Assert.NotNull(vm.Zip.ErrorText);
            Assert.Null(vm.FirstName.ErrorText);
            // With valid values, such as the five-digit zip 62701, a second ValidateAllFields must
            // clear both errors.
            vm.Email.Value = "pat@example.com";
            vm.Zip.Value = "62701";
            vm.ValidateAllFields();
            Assert.Null(vm.Email.ErrorText);
            Assert.Null(vm.Zip.ErrorText);
        });

        // The restricted offers' banner: a frame whose slide behavior was removed shows and hides as any other.
        [Fact]
        public void ARemovedSlideBehaviorLeavesItsFrameBe()
        {
            // Runs on the test's own thread, not the main loop; the current context is saved and
            // Thrown installed, so a fault in an async void handler, which is raised through that
            // context, is kept in Error instead of being lost.
            var (thrown, before) = (new Thrown(), System.Threading.SynchronizationContext.Current);
            System.Threading.SynchronizationContext.SetSynchronizationContext(thrown);
            try
            {
                var frame = new Frame { IsVisible = false };
                var slide = new Behaviors.SlideInOutBehavior();
                frame.Behaviors.Add(slide);
                // Removal before the visibility change is the case under test: if the behavior
                // still reacted to IsVisible, a fault from its handler would land in Error.
                frame.Behaviors.Remove(slide);
                frame.IsVisible = true;
                Assert.Null(thrown.Error);
            }
            finally { System.Threading.SynchronizationContext.SetSynchronizationContext(before); }
        }

        // Runs what is posted at once, and keeps what it throws (an async void handler's fault).
        class Thrown : System.Threading.SynchronizationContext
        {
            /// <summary>
            /// Holds only the last exception posted; null means no posted callback threw.
            /// </summary>
            public Exception Error;
            /// <summary>
            /// Runs the callback inline on the posting thread, so its fault is caught before the
            /// test's assertion runs.
            /// </summary>
            public override void Post(System.Threading.SendOrPostCallback d, object state) { try { d(state); } catch (Exception e) { Error = e; } }
        }

        [Fact]
        public Task OffersFilterKeepsClippedAndRestrictedApart() => _host.OnMain(async () =>
        {
            await _host.SignIn();
            var service = _host.Resolve<IOffersService>();
            var plain = await _host.HomeOffers();
            // The home tab's list must hold no alcohol or tobacco offer.
            Assert.DoesNotContain(plain, o => o.AlcoholOffer || o.TobaccoOffer);
            // The first offer with an Id that is not yet clipped, so flipping its clip adds it.
            var offer = plain.First(o => !o.Clipped && !string.IsNullOrEmpty(o.Id));
            service.TryFlipClip(offer);
            // The clip is checked in the server's record for Pat, not in the app's list.
            await Until(() => Member(Pat).Clips.Contains(offer.Id));

            // Opens the offers page with the Clipped filter as a navigation parameter; every offer
            // it lists must be among Pat's clips on the server, including the one just clipped.
            var vm = (OffersViewModel)(await _host.Go("offers", new NavigationParameters { { NavigationParameterKey.OFFERS_FILTER, OffersFilterFlag.Clipped } })).BindingContext;
            await Until(() => vm.Offers != null && vm.ShowingClipped);
            Assert.Contains(offer.Id, vm.Offers.Select(o => o.Id));
            Assert.All(vm.Offers, o => Assert.Contains(o.Id, Member(Pat).Clips));

            // The Alcohol filter must give a non-empty list in which every offer is alcohol and
            // none is tobacco.
            var restricted = await service.FilterOffersForView(true, false, OffersFilterFlag.Alcohol);
            Assert.NotEmpty(restricted);
            Assert.All(restricted, o => Assert.True(o.AlcoholOffer && !o.TobaccoOffer));
        });

        [Theory]
        [InlineData("offer_id", "101", typeof(OfferDetailsPage))]
        [InlineData("club_id", "2", typeof(ClubDetailsPage))]
        [InlineData("promo_code", "WELCOME10", typeof(PromoCodePopupPage))]
        public Task SignedInLaunchOpensTheDeepLinkTarget(string key, string value, Type page) => _host.OnMain(async () =>
        {
            await _host.SignIn();
            AndroidHost.StartActivity(new Intent(AndroidHost.AppContext, typeof(MainActivity)).AddFlags(ActivityFlags.ClearTop).PutExtra(key, value));
            // Both the page type and its content count: the view model must hold the linked offer,
            // club or promo code, and any other binding context keeps the wait going.
            await Until(() => page.IsInstanceOfType(Top) && Top.BindingContext switch
            {
                OfferDetailsViewModel o => o.Offer?.Id == value,
                ClubDetailsViewModel c => c.Club?.Id == value,
                PromoCodePopupViewModel p => p.PromoCode == value,
                _ => false
            });
            var dl = _host.Resolve<IDeepLinkService>();
            // Once the target has opened, all three navigate flags must be clear.
            Assert.False(dl.ShouldNavigateToOffer || dl.ShouldNavigateToClub || dl.ShouldNavigateToPromo);
        });

        [Fact]
        public Task HistoryJoinsIssuesAndRedemptionsNewestFirst() => _host.OnMain(async () =>
        {
            await _host.SignIn();
            var vm = (TransactionHistoryViewModel)(await _host.Go("transactionHistory")).BindingContext;
            await Until(() => vm.Transactions?.Count > 0);
            // One list mixing both kinds, newest first: the Free Coffee redemption, then the
            // Purchase issue, then the Welcome bonus.
            Assert.Equal(new[] { "Free Coffee", "Purchase", "Welcome bonus" }, vm.Transactions.Select(t => t.Name));
            Assert.IsType<Redemption>(vm.Transactions[0]);
            Assert.IsType<Issue>(vm.Transactions[1]);
        });

        [Fact]
        public Task OfflineARequestFailsAndTheAppSaysSo() => _host.OnMain(async () =>
        {
            await _host.SignIn();
            DeviceStandIn.Network = NetworkAccess.None;
            try
            {
                // The API returns its failure as an HttpRequestException in the response instead
                // of throwing, and the app must also show the network error toast.
                var response = await _host.Resolve<Api.IKickbackApi>().GetBalance(Pat);
                Assert.IsType<System.Net.Http.HttpRequestException>(response.HttpException);
                await Until(() => ((Acr.UserDialogs.UserDialogsStandIn)Acr.UserDialogs.UserDialogs.Instance).LastToast?.Message == Strings.NetworkErrorMessage);
            }
            finally { DeviceStandIn.Network = NetworkAccess.Internet; }
        });

        [Fact]
        public Task ProfileSavesKeepWhatTheOtherSaved() => _host.OnMain(async () =>
        {
            await _host.SignIn(Sam, "Rivera", "4321");
            var vm = (ProfileViewModel)(await _host.Go("profile")).BindingContext;
            // Waits until loading has filled the name and the custom fields, so the edits below
            // are made on top of loaded values.
            await Until(() => vm.FirstName.Value == "Sam" && vm.CustomEnrollmentFields.Count > 0);
            vm.City.Value = "Dallas";
            // The state is chosen from the page's own list of states by its abbreviation.
            vm.State.Value = vm.States.First(s => s.Abbreviation == "OK");
            vm.EmailOptIn = false;
            vm.CustomEnrollmentFields.First(f => f.Name == "FavoriteStore").Value = "Elm St";
            vm.SubmitCommand.Execute();
            // The save is done once the submit button is enabled again and the server holds the
            // new city.
            await Until(() => vm.SubmitButtonEnabled && Member(Sam).Get("City") == "Dallas");

            // Reopening the profile must show every saved value: city, state OK, email opt-in off
            // and the custom field.
            vm = (ProfileViewModel)(await _host.Go("profile")).BindingContext;
            await Until(() => vm.City.Value == "Dallas" && vm.CustomEnrollmentFields.Count > 0);
            Assert.Equal("OK", vm.State.Value?.Abbreviation);
            Assert.False(vm.EmailOptIn);
            Assert.Equal("Elm St", vm.CustomEnrollmentFields.First(f => f.Name == "FavoriteStore").Value);
            // A second save that changes only the zip; the server must still hold the first save's
            // city, state and custom field, and the flag1 value "none" stored with the opt-in off.
            vm.Zip.Value = "74101";
            vm.SubmitCommand.Execute();
            await Until(() => Member(Sam).Get("Zip") == "74101");
            Assert.Equal(("Dallas", "OK", "none", "Elm St"), (Member(Sam).Get("City"), Member(Sam).Get("State"), Member(Sam).Get("flag1"), Member(Sam).Get("FavoriteStore")));

            // A hidden custom field before the visible one: the profile's entry still holds the visible one.
            var fields = _host.Server.Services.GetRequiredService<TalsafenServer.Store>().Data["enrollment_fields"].AsArray();
            // The server's field list is shared by every later sign-in, so the field at index 2 is
            // moved to the front (fields A, B, H become H, A, B), and the finally moves it back to
            // the end (A, B, H).
            var hidden = fields[2];
            fields.RemoveAt(2);
            fields.Insert(0, hidden);
            try
            {
                // Signs in again on a fresh phone so the profile loads the reordered list.
                await _host.SignIn(Sam, "Rivera", "4321");
                await _host.Go("profile");
                // Some visible entry must show Elm St, the value of the field that stayed visible.
                await Until(() => Top.Descendants().OfType<Controls.FloatingPlaceholderEntry>().Any(e => e.Text == "Elm St" && e.IsVisible));
            }
            finally { fields.RemoveAt(0); fields.Add(hidden); }
        });

        [Fact]
        public Task AnUpdateWithoutOptInsKeepsTheMembersOptIns() => _host.OnMain(async () =>
        {
            await _host.SignIn();
            // Sends only age_verified 1, with no opt-in field; the update must succeed and Pat's
            // flag1 must still read both.
            var response = await _host.Resolve<IUserService>().Update(new List<NameValue> { new NameValue("age_verified", "1") });
            Assert.Equal(UserServiceUIResponse.UpdateSucceeded, response.Response);
            Assert.Equal("both", Member(Pat).Get("flag1"));
        });

        // The map's renderer reports its region only when it changed by more than a tenth (issue 20); the search (issue 21).
        [Fact]
        public Task MapFetchesStoresOnlyWhenItsRegionChangesByMoreThanATenthAndSearchFindsATownsStore() => _host.OnMain(async () =>
        {
            await _host.SignIn();
            var vm = (LocationsViewModel)(await _host.Go("locations")).BindingContext;
            // The first fetch after the page opens gives the list that later moves are compared
            // against.
            await Until(() => vm.Locations.Any());
            var map = Top.Descendants().OfType<Controls.KickbackMap>().Single();
            // Kept by reference, so Assert.Same proves the list object was not replaced.
            var fetched = vm.Locations;
            var r = vm.VisibleRegion;
            // Moves the center north by a twentieth of the span's height, e.g. 0.01° for a 0.2°
            // span, which is below the tenth that triggers a fetch.
            map.MoveToRegion(new MapSpan(new Position(r.Center.Latitude + r.LatitudeDegrees / 20, r.Center.Longitude), r.LatitudeDegrees, r.LongitudeDegrees));
            // There is no change to wait for, so a fixed pause gives any fetch time to happen
            // before the list is compared.
            await Task.Delay(300);
            Assert.Same(fetched, vm.Locations);
            // A 5-mile radius around Denver is 8.04672 km, giving 2 × 8.04672 / 111.19 ≈ 0.145° of
            // latitude and, with cos 39.742° ≈ 0.769, about 0.188° of longitude: a move far beyond
            // a tenth of the old region.
            map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(39.742, -104.989), Distance.FromMiles(5)));
            await Until(() => vm.Locations != fetched);
            // The new region must hold exactly one store, Talsafen Denver.
            Assert.Equal("Talsafen Denver", Assert.Single(vm.Locations).Name);

            // A pin tapped again after a tap on the map closed its popup opens it again (issue 32).
            AndroidHost.Renderers.TryGetValue(map, out var renderer);
            var native = ((Xamarin.Forms.Maps.Android.MapRenderer)renderer).Control.Map;
            var denver = native.Markers.Single(m => m.Title == "Talsafen Denver");
            // Tap the pin, tap the map, which closes its popup, then tap the same pin again: its
            // info window must be open once more.
            native.ClickMarker(denver);
            native.ClickMap();
            native.ClickMarker(denver);
            Assert.True(denver.IsInfoWindowShown);

            // The search: an unknown town gives the not-found toast, a known one its store and the map's new region.
            var moved = false;
            // Records any change of VisibleRegion from here on, for the search below.
            vm.PropertyChanged += (s, e) => moved |= e.PropertyName == nameof(vm.VisibleRegion);
            vm.LocationSearch = "Gotham";
            vm.SearchCommand.Execute();
            // The not-found toast is the LocationsNotFound text with {searchText} replaced by the
            // town typed, here Gotham.
            await Until(() => ((Acr.UserDialogs.UserDialogsStandIn)Acr.UserDialogs.UserDialogs.Instance).LastToast?.Message == Strings.LocationsNotFound.Replace("{searchText}", "Gotham"));
            vm.LocationSearch = "Austin";
            vm.SearchCommand.Execute();
            // A known town narrows the list to its one store, and the search must also have moved
            // the map's region.
            await Until(() => vm.Locations.Count == 1 && vm.Locations[0].Name == "Talsafen Austin");
            Assert.True(moved);
        });
    }
}
