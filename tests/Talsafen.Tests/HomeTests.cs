/*
 * Drives the signed-in home tab on the main thread through the app host. It taps the toggle
 * layout's buttons with IButtonController.SendClicked, then waits on the HomeViewModel's Offers
 * and Clubs and on the server's Store to see the effect. Both tests rely on AppHost helpers
 * (SignIn, Launch, Until, Top). The server's member records outlive a logout, so a clip Pat makes
 * is still on the server when Sam signs in on the same phone.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Android.App;
using Talsafen.Controls;
using Talsafen.Models.Bybe;
using Talsafen.ViewModels;
using Talsafen.Views;
using Xamarin.Forms;
using Xunit;
using static Talsafen.Tests.AppHost;

namespace Talsafen.Tests
{
    // The home tab's clubs-and-offers layout (issue 15) and the tutorial (issue 18).
    [Collection("app")]
    public class HomeTests
    {
        /// <summary>
        /// The same AppHost instance is handed to every class in the "app" collection, so the
        /// server and the running app carry over between tests.
        /// </summary>
        readonly AppHost _host;
        public HomeTests(AppHost host) => _host = host;

        /// <summary>
        /// Finds the button by x:Name in the layout's name scope. An unknown name gives null, so
        /// the cast and SendClicked fail with a null reference rather than an assertion.
        /// </summary>
        static void Tap(Element layout, string name) => ((IButtonController)layout.FindByName<Button>(name)).SendClicked();

        [Fact]
        public Task TogglesShowClubsAndRestrictedOffersAndTheNextMemberSeesOnlyHerClips() => _host.OnMain(async () =>
        {
            await _host.SignIn();
            var home = (HomeViewModel)((DashboardViewModel)Top.BindingContext).CurrentTabViewModel;
            var layout = Top.Descendants().OfType<ClubsOffersToggleLayout>().Single();

            Tap(layout, "RestrictedOffersToggleButton"); // while the first offers still load
            // Waits for both a BybeOffer entry and offer 103, so the restricted list has arrived
            // before every shown offer is checked for AlcoholOffer.
            await Until(() => home.Offers?.Any(o => o is BybeOffer) == true && home.Offers.Any(o => o.Id == "103"));
            Assert.All(home.Offers, o => Assert.True(o.AlcoholOffer));
            Tap(layout, "ClubsToggleButton");
            Assert.True(layout.FindByName<StackLayout>("ClubsStack").IsVisible);
            // Showing the clubs hides the offers section, so the two views never share the screen.
            Assert.False(layout.OffersWithHeader.IsVisible);
            Assert.Equal(new[] { "Coffee Club", "Car Wash Club" }, home.Clubs.Select(c => c.Name));
            Tap(layout, "OffersToggleButton");
            // Switching back to offers brings the unrestricted list again, and offer 101 appearing
            // marks its arrival.
            await Until(() => home.Offers.Any(o => o.Id == "101"));
            var coffee = home.Offers.Single(o => o.Id == "101");

            home.ClipOfferCommand.Execute(coffee);
            // Pat's record on the server. Its Clips list confirms the clip end to end rather than
            // only in the view model.
            var pat = _host.Server.Services.GetRequiredService<TalsafenServer.Store>().ByCard(Pat);
            await Until(() => pat.Clips.Contains("101"));
            ((MainViewModel)_host.App.MainPage.BindingContext).LogoutCommand.Execute();
            await Until(() => Top is LandingPage);
            // freshPhone: false keeps the phone's local data from Pat's session, so the check
            // below shows that Sam's list carries no clip from Pat.
            await _host.SignIn(Sam, "Rivera", "4321", freshPhone: false);
            Assert.False((await _host.HomeOffers()).Single(o => o.Id == "101").Clipped);
        });
    
        [Fact]
        public Task TheTutorialShowsOnTheFirstStartOnly() => _host.OnMain(async () =>
        {
            await _host.SignIn(); // meets the tutorial on the fresh phone and closes it
            // Sleep followed by Launch with freshPhone false acts as a second start on the same
            // phone.
            AndroidHost.Sleep();
            await _host.Launch(freshPhone: false);
            // Gives a tutorial popup time to appear before the dashboard is asserted to be on top.
            await Task.Delay(500);
            Assert.IsType<DashboardPage>(Top);
        });
    }
}
