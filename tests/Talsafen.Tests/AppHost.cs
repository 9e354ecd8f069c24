using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Microsoft.AspNetCore.Builder;
using Prism.Common;
using Prism.Ioc;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace Talsafen.Tests
{
    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppHost> { }

    // The stand-in server on a free loopback port, and the phone: the app started as Android starts it.
    public sealed class AppHost : IDisposable
    {
        public const string Pat = "7000000000001", PatPhone = "5555550101", Sam = "7000000000002";
        public readonly WebApplication Server;
        public readonly string Url;

        public AppHost()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-US");
            Server = TalsafenServer.Program.StartAsync("http://127.0.0.1:0").GetAwaiter().GetResult();
            Url = TalsafenServer.Program.BaseUrl(Server);
            // Every service URL the app holds comes from Settings; they name the dev server's fixed port.
            var field = typeof(Resx.Settings).GetField("resourceMan", BindingFlags.NonPublic | BindingFlags.Static);
            if (!(field.GetValue(null) is ToServer))
                field.SetValue(null, new ToServer(Resx.Settings.ResourceManager, Url));
        }

        class ToServer : ResourceManager
        {
            readonly ResourceManager _inner;
            readonly string _url;
            public ToServer(ResourceManager inner, string url) { _inner = inner; _url = url; }
            public override string GetString(string name) => GetString(name, null);
            public override string GetString(string name, CultureInfo culture) => _inner.GetString(name, culture)?.Replace("http://127.0.0.1:5080", _url);
            public override object GetObject(string name, CultureInfo culture) => _inner.GetObject(name, culture);
        }

        public App App => (App)Xamarin.Forms.Application.Current;
        public T Resolve<T>() => App.Container.Resolve<T>();
        public static Page Top => PageUtilities.GetTopPage();

        // A fresh phone (empty data folder): starts KickbackApplication and the MainLauncher activity.
        public async Task Launch()
        {
            foreach (var a in AndroidHost.Activities.ToList()) a.Finish();
            AndroidHost.Notifications.Clear();
            AndroidHost.ExternalIntents.Clear();
            DeviceStandIn.OpenedUris.Clear();
            if (PopupNavigation.Instance.PopupStack.Count > 0) await PopupNavigation.Instance.PopAllAsync(false);
            DeviceStandIn.SetLocation(39.799, -89.644);
            DeviceStandIn.DataFolder = Path.Combine(Path.GetTempPath(), "apptests-" + Guid.NewGuid().ToString("N"));
            AndroidHost.StartApplication(typeof(Droid.KickbackApplication));
            var launcher = typeof(Droid.MainActivity).Assembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            AndroidHost.StartActivity(new Intent(AndroidHost.AppContext, launcher));
            await Until(() => Top is Views.LandingPage);
        }

        // Signs in through the login screen, as a member types it, and waits for the dashboard.
        public async Task SignIn(string card = Pat, string lastName = "Tester", string pin = "1234")
        {
            await Launch();
            await Go("login");
            var vm = (ViewModels.LoginViewModel)Top.BindingContext;
            vm.CardNumber = card;
            vm.LastName = lastName;
            vm.Password = pin;
            Assert.True(vm.SubmitCommand.CanExecute());
            vm.SubmitCommand.Execute();
            await Until(() => Top is Views.DashboardPage);
        }

        // The offers the home tab loaded for the signed-in member.
        public async Task<System.Collections.Generic.List<IOffer>> HomeOffers()
        {
            var home = (ViewModels.HomeViewModel)((ViewModels.DashboardViewModel)Top.BindingContext).CurrentTabViewModel;
            await Until(() => home.Offers?.Count > 0);
            return home.Offers.ToList();
        }

        public async Task<Page> Go(string route, Prism.Navigation.INavigationParameters parameters = null)
        {
            var nav = Resolve<Prism.Navigation.INavigationService>();
            var r = await nav.NavigateAsync(route, parameters);
            Assert.True(r.Success, route + ": " + r.Exception);
            return Top;
        }

        public static async Task Until(Func<bool> done, int ms = 10000, string what = null)
        {
            for (var t = 0; !Safe(done); t += 20)
            {
                if (t > ms) Assert.Fail(what + " timed out; top page: " + Top?.GetType().Name);
                await Task.Delay(20);
            }
        }

        static bool Safe(Func<bool> f) { try { return f(); } catch (Exception) { return false; } }

        public void Dispose()
        {
            foreach (var a in AndroidHost.Activities.ToList()) a.Finish();
            Server.StopAsync().GetAwaiter().GetResult();
        }
    }
}
