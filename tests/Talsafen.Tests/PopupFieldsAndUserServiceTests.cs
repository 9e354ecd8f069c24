/*
 * Checks that the two popup pages build one view per enrollment field from code, and that
 * UserService handles sign-in state, logout and restriction options. A static constructor starts
 * Xamarin.Forms once and installs an Application whose resources the pages look up by key. Each
 * page gets a FieldsContext as binding context and is then inspected through its named layouts and
 * its template selector. UserService is built entirely from Fake<T> interface proxies, whose
 * recorded calls and property values the tests read back through the out parameters of
 * NewUserService.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Prism.Navigation;
using Talsafen.Api;
using Talsafen.Controls;
using Talsafen.Converters;
using Talsafen.DataTemplateSelectors;
using Talsafen.Helpers;
using Talsafen.Models;
using Talsafen.Services;
using Talsafen.ViewModels;
using Talsafen.Views;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Xunit;

namespace Talsafen.Tests
{
    // Interface stand-in: records calls and setter values, answers with defaults (completed tasks).
    public class Fake<T> : DispatchProxy where T : class
    {
        public readonly List<string> Calls = new List<string>();
        public readonly Dictionary<string, object> Props = new Dictionary<string, object>();

        /// <summary>
        /// Returns the proxy typed as T for the code under test, and through the out parameter the
        /// same object typed as Fake&lt;T&gt;, so a test can read its Calls and Props.
        /// </summary>
        public static T Create(out Fake<T> fake)
        {
            var proxy = DispatchProxy.Create<T, Fake<T>>();
            fake = (Fake<T>)(object)proxy;
            return proxy;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            // A call is logged by method name, with the first argument appended when it is a
            // string: NavigateAsync("popup", ...) becomes "NavigateAsync:popup", while a call
            // whose first argument is not a string is logged by name alone.
            Calls.Add(method.Name + (args.Length > 0 && args[0] is string s ? ":" + s : ""));
            // A property setter stores its value under the property name with the "set_" prefix
            // removed, so a later getter can return it.
            if (method.Name.StartsWith("set_")) { Props[method.Name.Substring(4)] = args[0]; return null; }
            // A getter returns a stored value when one exists; otherwise it falls through to the
            // default answers below, e.g. false for an unset bool.
            if (method.Name.StartsWith("get_") && Props.TryGetValue(method.Name.Substring(4), out var v)) return v;
            var rt = method.ReturnType;
            if (rt == typeof(void)) return null;
            if (rt == typeof(Task)) return Task.CompletedTask;
            // For Task<X>, calls Task.FromResult<X> by reflection with default(X) as the result: a
            // zeroed value for value types, null for reference types.
            if (rt.IsGenericType && rt.GetGenericTypeDefinition() == typeof(Task<>))
            {
                var a = rt.GetGenericArguments()[0];
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(a).Invoke(null, new[] { a.IsValueType ? Activator.CreateInstance(a) : null });
            }
            return rt.IsValueType ? Activator.CreateInstance(rt) : null;
        }
    }

    /// <summary>
    /// Binding context shared by both pages: LightInfoPopupPage reads CustomFields and PopupKbPage
    /// reads Args.
    /// </summary>
    public class FieldsContext
    {
        public List<EnrollmentField> CustomFields { get; set; }
        public PopUpArgs Args { get; set; }
    }

    // The two code-built popups (one class each, joined from pieces) and the member's sign-in state.
    public class PopupFieldsAndUserServiceTests
    {
        /// <summary>
        /// Runs once, before the first test of this class touches a page, so every page finds
        /// Application.Current and the styles and converters it resolves by key.
        /// </summary>
        static PopupFieldsAndUserServiceTests()
        {
            Forms.Init(new Droid.MainActivity(), null); // the app's renderers loaded, whichever test starts the platform
            var app = new Application();
            app.Resources["FloatingPlaceholderElement"] = new Style(typeof(FloatingPlaceholderElement));
            app.Resources["PopupButton"] = new Style(typeof(Button));
            app.Resources["NotIsNullOrEmpty"] = new NotIsNullOrEmpty();
            app.Resources["CardEntryConverter"] = new CardEntryConverter();
            app.Resources["PhoneNumberConverter"] = new PhoneNumberConverter();
            Application.Current = app;
        }

        /// <summary>
        /// Ten fields covering the string, nullable date and state value types, plus the names that
        /// select special templates.
        /// </summary>
        static List<EnrollmentField> OneFieldPerKind() => new List<EnrollmentField>
        {
            new EnrollmentField<string>("FirstName", "First name"),
            new EnrollmentField<string>("PIN", "PIN"),
            new EnrollmentField<string>("cardnumber", "Card"),
            new EnrollmentField<string>("cardorphone", "Card or phone"),
            new EnrollmentField<string>("mobile", "Phone"),
            new EnrollmentField<DateTime?>("BirthDate", "Birth date"),
            new EnrollmentField<StateAbbreviation>("State", "State"),
            new EnrollmentField<string>("Country", "Country"),
            new EnrollmentField<string>("Email", "Email"),
            new EnrollmentField<string>("Zip", "Zip"),
        };

        static void AssertEveryTemplateBuildsItsOwnView(EnrollmentFieldTemplateSelector selector, int kinds)
        {
            // Collects every public DataTemplate property of the selector, skipping unset ones.
            var templates = typeof(EnrollmentFieldTemplateSelector).GetProperties()
                .Where(p => p.PropertyType == typeof(DataTemplate))
                .Select(p => (DataTemplate)p.GetValue(selector)).Where(t => t != null).ToList();
            // Distinct instances are counted, so two properties holding the same template count
            // once and the expected number is not reached.
            Assert.Equal(kinds, templates.Distinct().Count());
            foreach (var t in templates)
                Assert.IsAssignableFrom<View>(t.CreateContent());
        }

        static void AssertOneViewPerField(StackLayout stack, List<EnrollmentField> fields)
        {
            Assert.Equal(fields.Count, stack.Children.Count);
            for (int i = 0; i < fields.Count; i++)
            {
                // A nullable date gets the date picker, a state or the field named Country gets
                // the list picker, and anything else the placeholder entry; e.g. State maps to
                // FloatingTitlePicker and Zip to FloatingPlaceholderEntry.
                var expected = fields[i] is EnrollmentField<DateTime?> ? typeof(FloatingTitleDatePicker)
                    : fields[i] is EnrollmentField<StateAbbreviation> || fields[i].Name == "Country" ? typeof(FloatingTitlePicker)
                    : typeof(FloatingPlaceholderEntry);
                Assert.IsType(expected, stack.Children[i]);
                // Each view must be bound to the very field instance it represents.
                Assert.Same(fields[i], stack.Children[i].BindingContext);
            }
        }

        [Fact]
        public void LightPopupBuildsOneFieldPerKind()
        {
            var page = new LightInfoPopupPage();
            var fields = OneFieldPerKind();
            page.BindingContext = new FieldsContext { CustomFields = fields };

            // Setting the binding context is what fills EntryStack, so its children are checked
            // right after.
            AssertOneViewPerField(page.FindByName<StackLayout>("EntryStack"), fields);
            AssertEveryTemplateBuildsItsOwnView((EnrollmentFieldTemplateSelector)page.Resources["enrollmentFieldTemplateSelector"], 11);
            // Index 1 is the PIN field in OneFieldPerKind, which must be rendered as a password
            // entry.
            var pin = (FloatingPlaceholderEntry)page.FindByName<StackLayout>("EntryStack").Children[1];
            Assert.True(pin.IsPassword);
        }

        [Fact]
        public void PopupBuildsOneFieldPerKindAndItsRadioOptions()
        {
            var page = new PopupKbPage();
            var fields = OneFieldPerKind();
            // The extra code field brings the list to eleven fields, and this page's selector is
            // expected to hold one more template than the light page's.
            fields.Add(new EnrollmentField<string>("phone_confirmation_token", "Code"));
            page.BindingContext = new FieldsContext
            {
                Args = new PopUpArgs
                {
                    InputFields = new ObservableCollection<EnrollmentField>(fields),
                    RadioButtons = new List<CheckedData> { new CheckedData("A", true, 0), new CheckedData("B", false, 1) }
                }
            };

            AssertOneViewPerField(page.FindByName<StackLayout>("EntryStack"), fields);
            AssertEveryTemplateBuildsItsOwnView((EnrollmentFieldTemplateSelector)page.Resources["enrollmentFieldTemplateSelector"], 12);
            var main = page.FindByName<StackLayout>("StackLayoutMain");
            // Radio buttons sit inside nested StackLayouts of StackLayoutMain; their Content must
            // match the given labels in order.
            var radios = main.Children.OfType<StackLayout>().SelectMany(s => s.Children).OfType<RadioButton>().ToList();
            Assert.Equal(new object[] { "A", "B" }, radios.Select(r => r.Content));
        }

        static UserService NewUserService(bool loggedIn, out Fake<IKickbackApi> api, out Fake<INavigationService> nav, out Fake<IPreferences> prefs, out Fake<IGeofencingService> geo)
        {
            var kickbackApi = Fake<IKickbackApi>.Create(out api);
            // Set through the proxy setter, so the value lands in Props and the getter returns it
            // to UserService.
            kickbackApi.IsLoggedIn = loggedIn;
            return new UserService(kickbackApi, Fake<ISecureStorage>.Create(out _), Fake<IAgeVerificationApi>.Create(out _),
                Fake<Prism.Services.IPageDialogService>.Create(out _), Fake<IAnalyticsService>.Create(out _), Fake<IPreferences>.Create(out prefs),
                Fake<INavigationService>.Create(out nav), Fake<IClubsService>.Create(out _), Fake<IPromoService>.Create(out _),
                Fake<IProgramPropertiesService>.Create(out _), Fake<IGeofencingService>.Create(out geo));
        }

        [Fact]
        public void SignedOutMemberGetsThePopupAndSignedInMemberDoesNot()
        {
            var signedOut = NewUserService(false, out _, out var nav, out _, out _);
            Assert.True(signedOut.ShowPopUpOnNotLoggedIn());
            Assert.Contains(nav.Calls, c => c == "NavigateAsync:popup");

            // Reassigning nav gives the second service its own recorder, so the empty check sees
            // only calls from the signed-in case.
            var signedIn = NewUserService(true, out _, out nav, out _, out _);
            Assert.False(signedIn.ShowPopUpOnNotLoggedIn());
            Assert.Empty(nav.Calls);
        }

        [Fact]
        public void LogoutSignsOutStopsGeofencesAndForgetsTheMembersChoices()
        {
            var service = NewUserService(true, out var api, out _, out var prefs, out var geo);
            service.Logout();

            // The setter value is stored boxed, so it is compared to false as an object.
            Assert.Equal(false, api.Props["IsLoggedIn"]);
            Assert.Contains("ToggleGeoFences", geo.Calls);
            Assert.Contains("Remove:RestrictedOffersFilter", prefs.Calls);
            Assert.Contains("Remove:lastPhoneVerifyDismissedAt", prefs.Calls);
        }

        [Fact]
        public void RestrictionOptionsFollowTheOptInFlags()
        {
            var service = NewUserService(true, out _, out _, out _, out _);
            // The service offers three options, tagged 0, 1 and 2, in that order.
            Assert.Equal(new[] { 0, 1, 2 }, service.RestrictionOptions.Select(o => o.Tag));

            // Opting into tobacco alone, or into both alcohol and tobacco, leaves the current
            // restriction on tag 2 after validation.
            service.AlcoholTobaccoOptIns = OffersFilterFlag.Tobacco;
            service.ValidateCurRestriction();
            Assert.Equal(2, service.CurRestriction.Tag);

            service.AlcoholTobaccoOptIns = OffersFilterFlag.AlcoholAndTobacco;
            service.ValidateCurRestriction();
            Assert.Equal(2, service.CurRestriction.Tag);
        }
    }
}
