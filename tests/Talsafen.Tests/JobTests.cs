/*
 * Runs member jobs end to end against an in-process server. Each test class drives view models,
 * pages and buttons on the main thread. It then checks either the screen (Top and the open alert
 * dialogs) or the server's Store, whose Outbox, Tracking, BybeClips and member records show what
 * the app sent. JobTestBase holds the helpers the classes share. Every Store read goes under
 * Store.Lock, and every alert is found through AndroidHost.Dialogs. Tests that change shared
 * settings restore them in a finally block, so later tests in the shared "app" collection start
 * from the usual values. These settings are the program's unique-phone flag, network access,
 * notifications and culture.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Microsoft.Extensions.DependencyInjection;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Talsafen.Controls;
using Talsafen.Helpers;
using Talsafen.Models;
using Talsafen.Resx;
using Talsafen.Services;
using Talsafen.ViewModels;
using Talsafen.Views;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;
using static Talsafen.Tests.AppHost;

namespace Talsafen.Tests
{
    // What the jobs' tests share: the server's record of what the app did, and the screen as a member uses it.
    public abstract class JobTestBase
    {
        protected readonly AppHost _host;
        protected JobTestBase(AppHost host) => _host = host;

        /// <summary>
        /// Resolved from the server's service provider on each access rather than cached.
        /// </summary>
        protected TalsafenServer.Store Store => _host.Server.Services.GetRequiredService<TalsafenServer.Store>();
        /// <summary>
        /// Looks a member up by card number under the Store's lock. Pat and Sam are card constants
        /// from AppHost.
        /// </summary>
        protected TalsafenServer.Member Member(string card) { lock (Store.Lock) return Store.ByCard(card); }
        /// <summary>
        /// The Outbox length serves as a mark. SentSince looks only at messages appended after it,
        /// so mail from earlier tests can't satisfy a check.
        /// </summary>
        protected int Sent() { lock (Store.Lock) return Store.Outbox.Count; }
        protected bool SentSince(int mark, string kind, string to, string text)
        {
            // A message matches when kind and recipient are equal and its text contains the
            // fragment. The casts expect each message to hold string kind, to and text entries.
            lock (Store.Lock) return Store.Outbox.Skip(mark).Any(m => (string)m["kind"] == kind && (string)m["to"] == to && ((string)m["text"]).Contains(text));
        }

        // Waits for the alert titled title, answers it and gives its message.
        protected static async Task<string> Alert(string title)
        {
            AlertArguments a = null;
            // Takes the newest open alert with that title, so an earlier alert of the same title
            // doesn't answer for this one. what names the alert if Until gives up.
            await Until(() => (a = Open<AlertArguments>().LastOrDefault(x => x.Title == title)) != null, what: () => "alert " + title);
            // Completes the app's pending alert task with false, which closes the dialog and lets
            // the app code awaiting it go on.
            a.SetResult(false);
            return a.Message;
        }

        // In a unique-phone program, Sam (phone unconfirmed) signs in and meets the code popup; the flag goes back after.
        protected async Task VerifyingSamsPhone(Func<PopUpArgs, EnrollmentField<string>, Task> steps)
        {
            // Turning unique_phone_numbers on and clearing Sam's phone_confirmed_at make Sam's
            // sign-in stop at the code popup instead of the dashboard.
            lock (Store.Lock) { Store.Program["unique_phone_numbers"] = "true"; Store.ByCard(Sam).Info["phone_confirmed_at"] = ""; }
            try
            {
                // Launch comes after the flag changes so that the app reads the changed program
                // properties.
                await _host.Launch();
                // The popup depends on IsUniquePhone, so sign-in waits until the app has picked
                // the flag up.
                await Until(() => _host.Resolve<IProgramPropertiesService>().IsUniquePhone);
                var login = (LoginViewModel)(await _host.Go("login")).BindingContext;
                (login.CardNumber, login.LastName, login.Password) = (Sam, "Rivera", "4321");
                login.SubmitCommand.Execute();
                await Until(() => Top is PopupKbPage);
                // The popup's Args carry the single code field and the submit and cancel commands
                // that steps works with.
                var args = ((PopupViewModel)Top.BindingContext).Args;
                await steps(args, (EnrollmentField<string>)args.InputFields.Single());
            }
            finally
            {
                // Only the program flag is put back. Sam's phone_confirmed_at stays as the steps
                // left it.
                lock (Store.Lock) Store.Program["unique_phone_numbers"] = "false";
            }
        }

        /// <summary>
        /// Snapshot taken under the dialog list's own lock, so callers can enumerate the array
        /// after the lock is released.
        /// </summary>
        protected static T[] Open<T>() { lock (AndroidHost.Dialogs) return AndroidHost.Dialogs.OfType<T>().ToArray(); }

        /// <summary>
        /// First throws when nothing matches, so a missing control fails the test at the lookup.
        /// </summary>
        protected static T Find<T>(Element root, Func<T, bool> match) where T : Element => root.Descendants().OfType<T>().First(match);
        /// <summary>
        /// Writes the entry's inner EntryField Text, the same path a typed value takes into the
        /// bound view model.
        /// </summary>
        protected static void Type(Element root, string id, string text) => Find<FloatingPlaceholderEntry>(root, e => e.AutomationId == id).EntryField.Text = text;
        /// <summary>
        /// Matches either the AutomationId or the visible Text, so a button without an id can be
        /// tapped by its label. The first match in tree order wins.
        /// </summary>
        protected static void Tap(Element root, string idOrText) => ((IButtonController)Find<Button>(root, b => b.AutomationId == idOrText || b.Text == idOrText)).SendClicked();
        /// <summary>
        /// Tab items are tapped through their gesture recognizer. Single requires exactly one
        /// TapGestureRecognizer on the tab.
        /// </summary>
        protected static void Tap(TabViewItem tab) => tab.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(tab);
    }

    // Signing in: the login page, forgot PIN and phone verification.
    [Collection("app")]
    public class SignInJobTests : JobTestBase
    {
        public SignInJobTests(AppHost host) : base(host) { }

        [Fact]
        public Task TheLoginPageSignsInWhatIsTyped() => _host.OnMain(async () =>
        {
            await _host.Launch();
            // On the landing page LoginButton opens the login page. The same id is tapped again
            // below on the login page itself to submit.
            Tap(Top, "LoginButton");
            await Until(() => Top is LoginPage);
            var page = Top;
            Type(page, "CardNumberEntry", Pat);
            Type(page, "LastNameEntry", "Tester");
            Type(page, "PasswordEntry", "1234");
            Tap(page, "LoginButton");
            // A first sign-in may show the tutorial popup, so either page on top counts as signed
            // in.
            await Until(() => Top is TutorialPopupPage or DashboardPage);
            Assert.Equal(Pat, _host.Resolve<IUserService>().CardNumber);
        });

        [Fact]
        public Task ForgotPinSendsTheLinkForAPhoneOrACard() => _host.OnMain(async () =>
        {
            await _host.Launch();
            var vm = (LoginViewModel)(await _host.Go("login")).BindingContext;
            // One mark for both requests, so the second check scans both mails but still needs a
            // mail addressed to Sam carrying Sam's card.
            var mark = Sent();
            // A phone number typed in the card field. The server resolves it to Pat and mails a
            // link carrying Pat's card.
            vm.CardNumber = PatPhone;
            vm.ForgotPasswordCommand.Execute();
            await Alert("Reset PIN link sent.");
            Assert.True(SentSince(mark, "email", "pat.tester@example.com", "card=" + Pat));
            vm.CardNumber = Sam;
            vm.ForgotPasswordCommand.Execute();
            await Alert("Reset PIN link sent.");
            Assert.True(SentSince(mark, "email", "sam.rivera@example.com", "card=" + Sam));
        });

        [Fact]
        public Task PhoneVerificationRefusesAWrongCodeAndSignsInWithTheRightOne() => _host.OnMain(() => VerifyingSamsPhone(async (args, code) =>
        {
            var right = Member(Sam).PhoneCode;
            // Picks whichever of two codes differs from the right one, so the first try is wrong
            // even when the server's code is 111111.
            code.Value = right == "111111" ? "222222" : "111111";
            args.SubmitCommand.Execute(null);
            // The refusal appears on the code field while the popup stays on top.
            await Until(() => !string.IsNullOrEmpty(code.ErrorText));
            Assert.IsType<PopupKbPage>(Top);
            // The same field and command are reused, so the popup accepts a second try after a
            // refusal.
            code.Value = right;
            args.SubmitCommand.Execute(null);
            await Until(() => Top is TutorialPopupPage or DashboardPage);
            Assert.True(_host.Resolve<IUserService>().IsLoggedIn);
        }));

        // Rules: what is taken for a phone, and what is refused.
        async Task<LoginViewModel> LoginWith(string cardOrPhone)
        {
            // Launches afresh and fills the login form without submitting, so each rule test
            // decides what happens next.
            await _host.Launch();
            var vm = (LoginViewModel)(await _host.Go("login")).BindingContext;
            (vm.CardNumber, vm.LastName, vm.Password) = (cardOrPhone, "Tester", "1234");
            return vm;
        }

        [Fact]
        public Task APhoneTypedAsShownSignsInByPhone() => _host.OnMain(async () =>
        {
            (await LoginWith("(555) 555-0101")).SubmitCommand.Execute();
            // The formatted number is resolved to Pat's card, as the CardNumber check shows.
            await Until(() => Top is TutorialPopupPage or DashboardPage);
            Assert.Equal(Pat, _host.Resolve<IUserService>().CardNumber);
        });

        [Fact]
        public Task AnUnenrolledCardIsRefusedOnItsField() => _host.OnMain(async () =>
        {
            var vm = await LoginWith("7000000000000555");
            vm.SubmitCommand.Execute();
            // The unenrolled card's refusal lands on CardNumberError, and SubmitCommand stays
            // disabled while that error is set.
            await Until(() => vm.CardNumberError != null);
            Assert.False(vm.SubmitCommand.CanExecute());
            Assert.False(_host.Resolve<IUserService>().IsLoggedIn);
        });

        [Fact]
        public Task AWrongPinIsShownOnThePinField() => _host.OnMain(async () =>
        {
            var vm = await LoginWith(Pat);
            vm.Password = "9999";
            vm.SubmitCommand.Execute();
            await Until(() => vm.PasswordError == "Invalid Credentials.");
            // A refused PIN is not kept in the user service.
            Assert.Empty(_host.Resolve<IUserService>().Password);
        });

        [Fact]
        public Task ForgotPinSendsNothingForAnEmptyFieldAnUnknownPhoneOrAnUnenrolledCard() => _host.OnMain(async () =>
        {
            var vm = await LoginWith("");
            var field = Find<FloatingPlaceholderEntry>(Top, e => e.AutomationId == "CardNumberEntry");
            var mark = Sent();
            vm.ForgotPasswordCommand.Execute();
            // With an empty field the check is local, so the error is set before Execute returns
            // and nothing is sent.
            Assert.Equal("Card or Phone Number is required.", field.ErrorText);
            vm.CardNumber = "5555559999";
            // Changing the field clears its error at once.
            Assert.Null(field.ErrorText);
            vm.ForgotPasswordCommand.Execute();
            // An unknown phone and an unenrolled card give different alert titles and messages.
            // The count check below confirms neither sent mail.
            Assert.Equal("Unable to send reset password link using that phone number.", await Alert(Strings.GlobalErrorTitle));
            vm.CardNumber = "7000000000000555";
            vm.ForgotPasswordCommand.Execute();
            Assert.Equal("Card is not registered.", await Alert("Unable to send reset PIN link."));
            Assert.Equal(mark, Sent());
            Assert.DoesNotContain(Open<AlertArguments>(), a => a.Title == "Unable to send reset PIN link."); // none for the bad entry

            // The light sign-in's Forgot PIN shows the server's refusal too.
            var popup = (LightInfoPopUpViewModel)(await _host.Go(NavigationId.LIGHT_POPUP, new NavigationParameters { { "destination", Strings.LoginLoginButton } })).BindingContext;
            // The popup builds its fields after navigation, so CardNumberField starts out null.
            await Until(() => popup.CardNumberField != null);
            popup.CardNumberField.Value = "7000000000000555";
            popup.ForgotPinCommand.Execute(null);
            // The light popup shows the same refusal under its own alert title.
            Assert.Equal("Card is not registered.", await Alert("Unable to send reset password link."));
        });

        [Fact]
        public Task AShortCodeIsNotSentAndDismissLeavesTheMemberSignedOut() => _host.OnMain(() => VerifyingSamsPhone(async (args, code) =>
        {
            code.Value = "12345";
            args.SubmitCommand.Execute(null);
            // Five digits fail the local six-digit rule, so the error is set synchronously and no
            // request goes out.
            Assert.Equal("Code must be a 6 digit number.", code.ErrorText);
            // Cancel returns to the login page without signing in. The code already issued for Sam
            // stays set on the server.
            args.CancelCommand.Execute(null);
            await Until(() => Top is LoginPage);
            Assert.False(_host.Resolve<IUserService>().IsLoggedIn);
            Assert.NotNull(Member(Sam).PhoneCode);
        }));
    }

    // The side menu, the dashboard's tabs, the web pages and the back button.
    [Collection("app")]
    public class PageJobTests : JobTestBase
    {
        public PageJobTests(AppHost host) : base(host) { }

        /// <summary>
        /// The side menu's view model belongs to the app's MainPage, not to the page on top.
        /// </summary>
        MainViewModel Menu => (MainViewModel)_host.App.MainPage.BindingContext;

        [Fact]
        public Task EveryMenuEntryOpensItsPage() => _host.OnMain(async () =>
        {
            await _host.SignIn();
            // Expected menu order and page type for each entry. The custom destinations and the
            // about, contact and terms entries all open a WebPage and are told apart by the view
            // model's Title.
            var pages = new (string, Type)[]
            {
                (Strings.HomeTabTitle, typeof(DashboardPage)), (Strings.LocationsTitle, typeof(LocationsPage)), (Strings.ClippedOffersTitle, typeof(OffersPage)),
                (Strings.CatalogOffersTitle, typeof(CatalogOffersPage)), (Strings.TransactionHistoryTitle, typeof(TransactionHistoryPage)),
                (Strings.PromoCodeMenuItem, typeof(PromoCodePopupPage)), (Strings.ProfilePageTitle, typeof(ProfilePage)), (Strings.DeliveryTabTitle, typeof(DeliveryPage)),
                (Strings.PaymentTabTitle, typeof(PaymentPage)), (Strings.CustomDestination1Title, typeof(WebPage)), (Strings.CustomDestination2Title, typeof(WebPage)),
                (Strings.CustomDestination3Title, typeof(WebPage)), (Strings.AboutTabTitle, typeof(WebPage)), (Strings.ContactTabTitle, typeof(WebPage)), (Strings.TermsTabTitle, typeof(WebPage)),
            };
            // Titles must match in order before the zip pairs each menu item with its expected
            // page type.
            Assert.Equal(pages.Select(p => p.Item1), Menu.MenuItems.Select(m => m.Title));
            foreach (var (item, page) in Menu.MenuItems.Zip(pages.Select(p => p.Item2)))
            {
                Menu.NavigateCommand.Execute(item);
                // Waits up to 3000 ms per entry and names the item's title if it times out.
                await Until(() => page.IsInstanceOfType(Top) && (page != typeof(WebPage) || Top.BindingContext is WebViewModel { Title: var t } && t == item.Title), 3000, () => item.Title);
                // The promo code entry opens as a popup. Clearing the popup stack keeps it from
                // covering the next page.
                if (PopupNavigation.Instance.PopupStack.Count > 0) await PopupNavigation.Instance.PopAllAsync(false);
            }
        });

        [Fact]
        public Task WebPagesFillInTheCardProgramAndPlatform() => _host.OnMain(async () =>
        {
            await _host.SignIn();
            // Each custom destination appends one query parameter: the member's card, the program
            // or the platform.
            foreach (var (title, query) in new[] { (Strings.CustomDestination1Title, "card=" + Pat), (Strings.CustomDestination2Title, "program=talsafen"), (Strings.CustomDestination3Title, "platform=android") })
            {
                Menu.NavigateCommand.Execute(Menu.MenuItems.Single(m => m.Title == title));
                await Until(() => Top is WebPage w && ((WebViewModel)w.BindingContext).Title == title);
                var source = (UrlWebViewSource)Find<WebView>(Top, _ => true).Source;
                // Ending with "?" plus the parameter shows it is the URL's only query part.
                Assert.EndsWith("?" + query, source.Url);
            }
        });

        [Fact]
        public Task DashboardHasATabPerSettingAndTheTappedTabLoads() => _host.OnMain(async () =>
        {
            await _host.SignIn();
            var vm = (DashboardViewModel)Top.BindingContext;
            var tabs = Top.FindByName<TabView>("TabView");
            // One tab per comma-separated entry in Settings.TabBarTabs. Each tab's content is
            // bound to the matching view model in TabViewModels, in the same order.
            Assert.Equal(Settings.TabBarTabs.Split(',').Length, tabs.TabItems.Count);
            Assert.Equal(tabs.TabItems.Select(t => t.Content?.BindingContext), vm.TabViewModels);
            Tap(tabs.TabItems.Single(t => t.Text == Strings.TransactionHistoryTitle));
            var history = Assert.IsType<TransactionHistoryViewModel>(vm.CurrentTabViewModel);
            await Until(() => history.Transactions?.Count > 0);
            // The promo code tab opens a popup instead of switching tabs, so CurrentTabViewModel
            // stays on the history tab.
            Tap(tabs.TabItems.Single(t => t.Text == Strings.PromoCodeMenuItem));
            await Until(() => Top is PromoCodePopupPage);
            Assert.Same(history, vm.CurrentTabViewModel);
        });

        [Fact]
        public Task BackOnTheLandingStaysAndOnTheLoginPageReturnsToIt() => _host.OnMain(async () =>
        {
            await _host.Launch();
            // The activity is kept so the test can check that a Back on the landing page doesn't
            // finish it.
            var activity = AndroidHost.CurrentActivity;
            await _host.Go("login");
            AndroidHost.Back();
            await Until(() => Top is LandingPage);
            // A second Back, now on the landing page, leaves the page unchanged and the activity
            // running.
            AndroidHost.Back();
            Assert.IsType<LandingPage>(Top);
            Assert.False(activity.IsFinishing);
        });
    }

    // Offers: details, clipping, tracking, the tracking session, the catalog and the nearby-offer geofences.
    [Collection("app")]
    public class OfferJobTests : JobTestBase
    {
        public OfferJobTests(AppHost host) : base(host) { }

        /// <summary>
        /// Read through Top on each access, so it holds only while the dashboard is on top with the
        /// home tab current.
        /// </summary>
        HomeViewModel Home => (HomeViewModel)((DashboardViewModel)Top.BindingContext).CurrentTabViewModel;

        [Fact]
        public Task OfferDetailsClipsAndUnclips() => _host.OnMain(async () =>
        {
            await _host.SignIn();
            var offer = (await _host.HomeOffers()).Single(o => o.Id == "102");
            // The starting clip state may be either value. The test waits for the server's record
            // to flip and then flip back.
            var was = offer.Clipped;
            var vm = (OfferDetailsViewModel)(await _host.Go("offerDetails", new NavigationParameters { { "offer", offer } })).BindingContext;
            vm.FlipClipCommand.Execute();
            await Until(() => Member(Pat).Clips.Contains("102") != was);
            vm.FlipClipCommand.Execute();
            await Until(() => Member(Pat).Clips.Contains("102") == was);
        });

        bool Tracked(int mark, string status, Func<string, bool> ids, string field = "offerIds")
        {
            // Looks for Tracking rows for Pat after the mark with the given status. ids receives
            // the named field, or an empty string when it is null.
            lock (Store.Lock) return Store.Tracking.Skip(mark).Any(t => (string)t["cardnumber"] == Pat && (string)t["status"] == status && ids((string)t[field] ?? ""));
        }

        /// <summary>
        /// The Tracking length serves as a mark, the same way Sent marks the Outbox.
        /// </summary>
        int TrackedCount() { lock (Store.Lock) return Store.Tracking.Count; }

        async Task ShowRestrictedOffers()
        {
            await _host.HomeOffers(); // OffersViewModel.UpdateOffers drops a call made while the first load runs
            ((IButtonController)Top.Descendants().OfType<ClubsOffersToggleLayout>().Single().FindByName<Button>("RestrictedOffersToggleButton")).SendClicked();
            // Same wait as on the home tab: a BybeOffer and offer 103 both present means the
            // restricted list has loaded.
            await Until(() => Home.Offers.Any(o => o is Models.Bybe.BybeOffer) && Home.Offers.Any(o => o.Id == "103"));
        }

        [Fact]
        public Task SleepReportsTheOffersDeliveredAndTheOneClicked() => _host.OnMain(async () =>
        {
            var mark = TrackedCount();
            await _host.SignIn();
            // Offers without an id are left out, since the tracking rows list only ids.
            var offers = (await _host.HomeOffers()).Where(o => !string.IsNullOrEmpty(o.Id)).ToList();
            // Selecting an offer on the home tab opens its details page, which is reported as the
            // click.
            Home.SelectedOffer = offers[0];
            await Until(() => Top is OfferDetailsPage);
            AndroidHost.Sleep();
            await Until(() => Tracked(mark, "Click", ids => ids == offers[0].Id + ","), 3000); // the 5-second background pass comes later
            // Ids are listed each followed by a comma, as in "101,102,". Adding the comma keeps
            // one id from matching the start of a longer one.
            Assert.True(Tracked(mark, "Delivered", ids => offers.All(o => ids.Contains(o.Id + ","))));
        });

        [Theory]
        [InlineData(5, true)]
        [InlineData(4, false)]
        public Task FiveMinutesAsleepEndsTheOffersSession(int minutes, bool ended) => _host.OnMain(async () =>
        {
            await _host.SignIn();
            var id = (await _host.HomeOffers()).First().Id;
            var offers = _host.Resolve<IOffersService>();
            AndroidHost.Sleep();
            // Backdating lastOnSleepTime between Sleep and Resume makes Resume see 5 or 4 minutes
            // asleep. At 5 the offers are dropped and LastOffersUpdate goes back to
            // DateTime.MinValue. At 4 both are kept.
            _host.App.Properties["lastOnSleepTime"] = DateTime.Now.AddMinutes(-minutes);
            AndroidHost.Resume();
            Assert.Equal(ended, offers.FindOffer(id) == null);
            Assert.Equal(ended, offers.LastOffersUpdate == DateTime.MinValue);
        });

        [Fact]
        public Task CatalogShowsTheServersRewards() => _host.OnMain(async () =>
        {
            await _host.Launch();
            var vm = (CatalogOffersViewModel)(await _host.Go("catalogOffersPage")).BindingContext;
            await Until(() => vm.CatalogOffers?.Count > 0);
            lock (Store.Lock)
                Assert.Equal(Store.Data["catalog"].AsArray().Select(c => ((string)c["name"], (string)c["points_to_add"] + Strings.CatalogOffersHeaderText)),
                    vm.CatalogOffers.Select(c => (c.Name, c.PointsToAdd)));
        });

        [Fact]
        public Task EnteringAStoreWithNearbyOffersOnNotifiesTheServer() => _host.OnMain(async () =>
        {
            await _host.SignIn();
            // Firebase hands this phone's token to the messaging service (the stand-in does so only for the process's first app).
            var firebase = new Android.Content.Intent(AndroidHost.AppContext, typeof(Droid.Services.MyFirebaseMessagingService));
            ((Firebase.Messaging.FirebaseMessagingService)AndroidHost.StartService(firebase)).OnNewToken("phone-token");
            // The service is stopped once the token has been handed over.
            AndroidHost.StopService(firebase);
            var profile = (ProfileViewModel)(await _host.Go("profile")).BindingContext;
            profile.NotifyNearbyOffers = true;
            // Turning nearby-offer notifications on starts location updates, and the test waits
            // for the first location request before moving.
            profile.ActivateNotifyCommand.Execute();
            await Until(() => AndroidHost.LocationRequests.Count > 0);
            var mark = Sent();
            double lat, lon;
            // Store location 1's coordinates, read under the lock.
            lock (Store.Lock) (lat, lon) = ((double)Store.Location("1")["latitude"], (double)Store.Location("1")["longitude"]);
            ((Plugin.Geofence.GeofenceStandIn)Plugin.Geofence.CrossGeofence.Current).ProcessLocation(lat, lon);
            // The position goes both to the geofence plugin and in as an Android location update.
            // Entering the store's region then leads to the push checked below.
            AndroidHost.DeliverLocation(lat, lon);
            // The push is addressed to the token registered above.
            await Until(() => SentSince(mark, "push", "phone-token", "offers at Talsafen Springfield"));
        });

        // Rules: Bybe offers clip with Bybe, vendors' offers are reported by the vendor's id, geofences need notifications on.
        [Fact]
        public Task ABybeOfferIsClippedWithBybeForTheMember() => _host.OnMain(async () =>
        {
            await _host.SignIn();
            await ShowRestrictedOffers();
            // An unclipped BybeOffer, so flipping it clips rather than unclips.
            var offer = Home.Offers.OfType<Models.Bybe.BybeOffer>().First(o => !o.Clipped);
            var vm = (OfferDetailsViewModel)(await _host.Go("offerDetails", new NavigationParameters { { "offer", offer } })).BindingContext;
            vm.FlipClipCommand.Execute();
            await Until(() => offer.Clipped);
            // The clip is matched on the server by offer_id and by the member's HashedUserToken as
            // loyalty_id.
            var member = _host.Resolve<IUserService>().HashedUserToken;
            lock (Store.Lock) // Bybe has no unclip: the clip leaves the shared server once seen
                Assert.Equal(1, Store.BybeClips.RemoveAll(c => c["offer_id"].ToString() == offer.Id && (string)c["loyalty_id"] == member));
        });

        [Fact]
        public Task AVendorsOfferIsReportedByTheVendorsId() => _host.OnMain(async () =>
        {
            var mark = TrackedCount();
            await _host.SignIn();
            await ShowRestrictedOffers();
            AndroidHost.Sleep();
            // The vendor's offer is reported under externalIds as B-77, while its own id 103 must
            // be absent from offerIds.
            await Until(() => Tracked(mark, "Delivered", ids => ids.Contains("B-77,"), "externalIds"), 3000);
            Assert.False(Tracked(mark, "Delivered", ids => ids.Contains("103,")));
        });

        [Fact]
        public Task AgeVerificationOfflineReportsNothingMore() => _host.OnMain(async () =>
        {
            await _host.SignIn(Sam, "Rivera", "4321");
            Xamarin.Essentials.DeviceStandIn.Network = Xamarin.Essentials.NetworkAccess.None;
            // With no network VerifyAge returns null, and network access is set back to Internet
            // in the finally block.
            try { Assert.Null(await _host.Resolve<IUserService>().VerifyAge(true)); }
            finally { Xamarin.Essentials.DeviceStandIn.Network = Xamarin.Essentials.NetworkAccess.Internet; }
        });

        [Fact]
        public Task WithNotificationsOffNoGeofencesStart() => _host.OnMain(async () =>
        {
            await _host.SignIn();
            // Notifications are switched off only after sign-in, so the explicit ToggleGeoFences
            // call is what meets the setting.
            AndroidHost.NotificationsEnabled = false;
            try
            {
                var geofences = _host.Resolve<IGeofencingService>();
                await geofences.ToggleGeoFences(true, null);
                Assert.False(geofences.BackgroundLocationIsStarted);
            }
            finally
            {
                AndroidHost.NotificationsEnabled = true;
            }
        });

        // Rules: an offer's flags may come as 0/1 and its images as paths; a comma-decimal phone finds the same stores;
        // a second Bybe fetch while one runs leaves its thread free.
        [Fact]
        public void AnOffersFlagsAndImagesReadThroughTheirConverters()
        {
            // Flags come as "1" and "0" strings and images as relative paths. The converters turn
            // these into booleans and full URLs under the media base.
            var offer = Newtonsoft.Json.JsonConvert.DeserializeObject<Offer>(
                "{\"id\":\"101\",\"enabled\":\"1\",\"alcohol_offer\":\"1\",\"tobacco_offer\":\"0\",\"image_url\":\"img/a.png\",\"image_url2\":\"img/b.png\"}");
            Assert.True(offer.Enabled && offer.AlcoholOffer && !offer.TobaccoOffer);
            Assert.Equal(("https://media.example/img/a.png", "https://media.example/img/b.png"), (offer.ImageUrl, offer.ImageUrl2));
        }

        [Fact]
        public Task OnACommaDecimalPhoneTheBybeOffersFindTheirStores() => _host.OnMain(async () =>
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma. ShowRestrictedOffers' own wait passes only if
            // the BybeOffer entries still load under that culture.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                await _host.SignIn();
                await ShowRestrictedOffers();
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        });

        [Fact]
        public Task ASecondBybeFetchWhileOneRunsDoesNotHoldItsThread() => _host.OnMain(async () =>
        {
            await _host.SignIn();
            var offers = _host.Resolve<IOffersService>();
            var first = offers.UpdateAllBybeOffers(null, false); // its continuations come back to this thread
            Task<bool> second = null;
            // The second call starts on another thread while the first is still running. Join
            // finishing within 2000 ms shows that thread isn't held waiting for the first.
            var other = new System.Threading.Thread(() => second = offers.UpdateAllBybeOffers(null, false));
            other.Start();
            Assert.True(other.Join(2000));
            // Both fetches must still report success.
            Assert.True(await first && await second);
        });
    }

    // The member's own jobs: wallet pass, promo codes and the QR scanner.
    [Collection("app")]
    public class MemberJobTests : JobTestBase
    {
        public MemberJobTests(AppHost host) : base(host) { }

        [Fact]
        public Task MenuWalletButtonOpensTheMembersPassLink() => _host.OnMain(async () =>
        {
            await _host.SignIn();
            // The wallet button lives in the side menu's Master page, not on the page on top.
            var button = Find<WalletButton>(((MasterDetailPage)_host.App.MainPage).Master, _ => true);
            Assert.True(button.IsVisible);
            ((IButtonController)button).SendClicked();
            await Until(() => AndroidHost.ExternalIntents.Count > 0);
            // Exactly one external intent is raised, and its data carries Pat's card number.
            var link = Assert.Single(AndroidHost.ExternalIntents).Data.ToString();
            Assert.StartsWith("https://pay.google.com/gp/v/save/", link);
            Assert.Contains(Pat, link);
        });

        [Fact]
        public Task PromoCodeAddsItsPointsOnceAndIsRefusedWhenUsed() => _host.OnMain(async () =>
        {
            await _host.SignIn(Sam, "Rivera", "4321");
            var user = _host.Resolve<IUserService>();
            // The balance is taken first so the check is relative: one use adds exactly 100.
            var before = user.Balance;
            var vm = (PromoCodePopupViewModel)(await _host.Go("promoCodePopup")).BindingContext;
            vm.PromoCode = "BONUS100";
            vm.SubmitCommand.Execute();
            Assert.Equal("100 points added.", await Alert(Strings.PromoCodeMenuItem));
            await Until(() => user.Balance == before + 100);
            // A success closes the popup, while the refused reuse below leaves it open.
            Assert.IsNotType<PromoCodePopupPage>(Top);

            // A fresh popup for the second try with the same code.
            vm = (PromoCodePopupViewModel)(await _host.Go("promoCodePopup")).BindingContext;
            vm.PromoCode = "BONUS100";
            vm.SubmitCommand.Execute();
            Assert.Equal("Promo code already used.", await Alert(Strings.GlobalErrorTitle));
            Assert.IsType<PromoCodePopupPage>(Top);
        });

        [Fact]
        public Task AnEmptyPromoCodeIsNotSent() => _host.OnMain(async () =>
        {
            await _host.SignIn(Sam, "Rivera", "4321");
            var vm = (PromoCodePopupViewModel)(await _host.Go("promoCodePopup")).BindingContext;
            // A lone space counts as empty, so nothing is sent and the popup stays on top.
            vm.PromoCode = " ";
            vm.SubmitCommand.Execute();
            // A fixed delay, since the test checks that an alert does not appear.
            await Task.Delay(300);
            Assert.DoesNotContain(Open<AlertArguments>(), a => a.Message == "Invalid promo code."); // the server's answer to an empty code
            Assert.IsType<PromoCodePopupPage>(Top);
        });

        [Fact]
        public Task ScannerOpensALinkAndShowsAPlainCode() => _host.OnMain(async () =>
        {
            await _host.SignIn();
            var tabs = Top.FindByName<TabView>("TabView");
            Tap(tabs.TabItems.Single(t => t.Text == Strings.QRCodeScannerPageTitle));
            // DeliverScan hands a decoded value to the scanner view as if the camera had read it,
            // and returns whether the view took it.
            var camera = Find<ZXing.Net.Mobile.Forms.ZXingScannerView>(Top, _ => true);
            var link = _host.Url + "/pages/about";
            Assert.True(camera.DeliverScan(link));
            // A scanned URL opens in a WebPage whose Source is that URL.
            await Until(() => Top is WebPage w && ((WebViewModel)w.BindingContext).Source == link);
            AndroidHost.Back();
            await Until(() => Top is DashboardPage);
            // A plain code shows an alert with its text. While that alert is open a further scan
            // is refused, and after it is answered the scanner analyses again.
            Assert.True(camera.DeliverScan("TALSAFEN-42"));
            await Until(() => Open<AlertArguments>().Length > 0);
            Assert.False(camera.DeliverScan("TALSAFEN-43")); // one code at a time
            Assert.Equal("TALSAFEN-42", await Alert(Strings.QRCodeScannerPageTitle));
            await Until(() => camera.IsAnalyzing);
        });
    }
}
