/*
 * Drives the app's sign-up flows end to end on the main thread through the shared AppHost fixture.
 * The tests set view model values directly, submit, and then read what the test server's member
 * store recorded. Each test launches the app and reaches a sign-up screen, either by navigation or
 * from the home tab. Most tests then accept the terms popup and wait with Until for the expected
 * top page or state. Tests that switch settings through SettingsSwitched set them before Launch
 * and clear them in a finally block, so later tests in the "app" collection start from defaults.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Talsafen.Controls;
using Talsafen.Helpers;
using Talsafen.Models;
using Talsafen.Resx;
using Talsafen.Services;
using Talsafen.ViewModels;
using Talsafen.Views;
using Xamarin.Forms;
using Xunit;
using static Talsafen.Tests.AppHost;

namespace Talsafen.Tests
{
    // Sign-up: the full page's rules and the light popup (issue 16).
    [Collection("app")]
    public class EnrollmentTests
    {
        readonly AppHost _host;
        public EnrollmentTests(AppHost host) => _host = host;

        /// <summary>
        /// Looks up the member the test server stored for a card through its Store service; it can
        /// be null until the sign-up request has landed, which is why the first test waits on it
        /// before reading fields.
        /// </summary>
        TalsafenServer.Member Member(string card) => _host.Server.Services.GetRequiredService<TalsafenServer.Store>().ByCard(card);

        /// <summary>
        /// Each submission here raises the terms as a WebPopupPage; the helper waits for it to be
        /// on top and accepts it through its view model so the flow continues.
        /// </summary>
        static async Task AcceptTheTerms()
        {
            await Until(() => Top is WebPopupPage);
            ((WebViewModel)Top.BindingContext).AcceptCommand.Execute();
        }

        [Fact]
        public Task OwnCardAsksForItsActivationCodeAndTheOptInsReachTheServerAsOneAndZero() => _host.OnMain(async () =>
        {
            await _host.Launch();
            var page = await _host.Go("enrollment");
            var vm = (EnrollmentViewModel)page.BindingContext;
            (vm.FirstName.Value, vm.LastName.Value, vm.Email.Value, vm.Zip.Value) = ("Ana", "Cruz", "ana@example.com", "62701");
            vm.PinNumber = vm.VerifyPin = "2468";
            // The member supplies a card of their own, and the first submit asks for that card's
            // activation code.
            vm.CardNumber.Value = "7000000000000050";
            vm.AlcoholOptIn = true;
            await vm.Submit();
            await AcceptTheTerms();
            // No activation code was given yet, so the test waits for the missing-code error
            // rather than a member record.
            await Until(() => vm.ActivationCodeError == Strings.ActivationCodeMissingError);

            // Setting the page entry's text and calling Validate moves the code into the view
            // model through its binding, as typing would.
            var code = page.FindByName<FloatingPlaceholderEntry>("ActivationCodeEntry");
            code.Text = "ACT123";
            code.Validate();
            await vm.Submit();
            await AcceptTheTerms();
            // Success shows as two things together: a stored member and the tutorial popup on top.
            await Until(() => Member("7000000000000050") != null && Top is TutorialPopupPage);
            // Opt-ins reach the server as the strings "1" and "0": alcohol was opted in and
            // tobacco was left off.
            Assert.Equal(("1", "0"), (Member("7000000000000050").Get("alcohol_offers"), Member("7000000000000050").Get("tobacco_offers")));
            Assert.Equal(OffersFilterFlag.Alcohol, _host.Resolve<IUserService>().AlcoholTobaccoOptIns);
            // No birth date was given: none is held, and age verification goes on without one.
            Assert.Null(_host.Resolve<IUserService>().BirthDate);
            Assert.Null(await _host.Resolve<IUserService>().TryVerifyAge(new List<NameValue> { new NameValue("alcohol_offers", "1") }, false));
        });

        [Fact]
        public Task LightPopupSignsUpAndSignsInFromTheHomeTab() => _host.OnMain(async () =>
        {
            // Both settings are switched before Launch so the app starts on the home tab and signs
            // up through the light popup.
            SettingsSwitched["LaunchDirectlyToHome"] = SettingsSwitched["UseLightEnrollment"] = "true";
            try
            {
                await _host.Launch();
                ((TutorialPopupViewModel)Top.BindingContext).CloseCommand.Execute();
                await Until(() => Top is DashboardPage);
                var home = (HomeViewModel)((DashboardViewModel)Top.BindingContext).CurrentTabViewModel;
                home.EnrollCommand.Execute();
                // Waits for the popup's custom fields to load, because they are filled by name
                // next.
                await Until(() => Top.BindingContext is LightInfoPopUpViewModel vm && vm.CustomFields?.Count > 0);
                var popup = (LightInfoPopUpViewModel)Top.BindingContext;
                // Single throws if a field name is missing or repeated, so a change to the popup's
                // field names fails here.
                foreach (var (name, value) in new[] { ("LastName", "Moss"), ("FavoriteStore", "Oak"), ("PIN", "1357"), ("verifyPin", "1357") })
                    ((EnrollmentField<string>)popup.CustomFields.Single(f => f.Name == name)).Value = value;
                popup.SubmitCommand.Execute(null);
                await AcceptTheTerms();
                var user = _host.Resolve<IUserService>();
                await Until(() => user.IsLoggedIn && Top is DashboardPage);
                // The stored member carries the custom fields under the same names the popup used.
                Assert.Equal(("Moss", "Oak"), (Member(user.CardNumber).Get("LastName"), Member(user.CardNumber).Get("FavoriteStore")));

                ((MainViewModel)_host.App.MainPage.BindingContext).LogoutCommand.Execute();
                home.LoginCommand.Execute();
                // After logout, LoginCommand opens the same popup type with IsEnroll false, and
                // only the PIN is filled before submitting.
                await Until(() => Top.BindingContext is LightInfoPopUpViewModel vm && vm.CustomFields?.Count > 0 && !vm.IsEnroll);
                popup = (LightInfoPopUpViewModel)Top.BindingContext;
                ((EnrollmentField<string>)popup.CustomFields.Single(f => f.Name == "PIN")).Value = "1357";
                popup.SubmitCommand.Execute(null);
                await Until(() => user.IsLoggedIn && Top is DashboardPage);
            }
            finally { SettingsSwitched.Clear(); }
        });

        [Fact]
        public Task LightSignUpHoldsAnOwnCardToTheConfiguredLength() => _host.OnMain(async () =>
        {
            // Only 19 is allowed as a card length, so any other length fails.
            SettingsSwitched["CardLengths"] = "19";
            try
            {
                await _host.Launch();
                var popup = (LightInfoPopUpViewModel)(await _host.Go(NavigationId.LIGHT_POPUP, new Prism.Navigation.NavigationParameters { { "destination", Strings.EnrollSubmitButton } })).BindingContext;
                await Until(() => popup.CustomFields?.Count > 0);
                popup.HaveCardSegmentSelected = true;
                popup.CardNumberField.Value = Pat;
                popup.SubmitCommand.Execute(null);
                // The error is read right after Execute with no wait, so the length check must run
                // synchronously; the message's {num} placeholder holds the configured length.
                Assert.Equal(Strings.CardEntryNumberLengthsError.Replace("{num}", "19"), popup.CardNumberField.ErrorText);
            }
            finally { SettingsSwitched.Clear(); }
        });
    }
}
