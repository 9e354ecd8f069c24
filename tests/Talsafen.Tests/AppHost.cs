using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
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
        public const string Pat = "7000000000000001", PatPhone = "5555550101", Sam = "7000000000000002";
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

        // Settings a test switches, by name, for as long as it runs.
        public static readonly System.Collections.Generic.Dictionary<string, string> SettingsSwitched = new System.Collections.Generic.Dictionary<string, string>();

        class ToServer : ResourceManager
        {
            readonly ResourceManager _inner;
            readonly string _url;
            public ToServer(ResourceManager inner, string url) { _inner = inner; _url = url; }
            public override string GetString(string name) => GetString(name, null);
            public override string GetString(string name, CultureInfo culture) =>
                SettingsSwitched.TryGetValue(name, out var v) ? v : _inner.GetString(name, culture)?.Replace("http://127.0.0.1:5080", _url);
            public override object GetObject(string name, CultureInfo culture) => _inner.GetObject(name, culture);
        }

        // The phone's main thread: one loop that runs the tests' steps and everything the app posts to it.
        sealed class MainLoop : SynchronizationContext
        {
            readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
            public MainLoop()
            {
                new Thread(() =>
                {
                    SetSynchronizationContext(this);
                    DeviceStandIn.MainContext = this;
                    foreach (var a in _queue.GetConsumingEnumerable())
                        try { a(); } catch (Exception e) { Console.Error.WriteLine(e); }
                }) { IsBackground = true, Name = "main" }.Start();
            }
            public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (Current == this) { d(state); return; }
                using var done = new ManualResetEventSlim();
                Post(_ => { try { d(state); } finally { done.Set(); } }, null);
                done.Wait();
            }
        }

        static readonly MainLoop s_main = new MainLoop();

        public Task OnMain(Func<Task> steps)
        {
            var result = new TaskCompletionSource();
            s_main.Post(async _ =>
            {
                try { await steps(); result.SetResult(); }
                catch (Exception e) { result.SetException(e); }
            }, null);
            return result.Task;
        }

        public App App => (App)Xamarin.Forms.Application.Current;
        public T Resolve<T>() => App.Container.Resolve<T>();
        public static Page Top => PageUtilities.GetTopPage();

        // A fresh phone (empty data folder, GPS at store 1): starts KickbackApplication and the MainLauncher activity.
        // freshPhone false starts the app again on the same phone, and waits for the landing or the dashboard.
        public async Task Launch(bool freshPhone = true)
        {
            var before = Xamarin.Forms.Application.Current;
            // The landing page tries the saved sign-in first (its loading spinner); a test goes on once that is over.
            var dialogs = (Acr.UserDialogs.UserDialogsStandIn)Acr.UserDialogs.UserDialogs.Instance;
            var tried = false;
            Action seen = () => tried |= dialogs.LoadingTitle == Resx.Strings.CardEntryProgressMessage;
            dialogs.Changed += seen;
            foreach (var a in AndroidHost.Activities.ToList()) a.Finish();
            AndroidHost.Notifications.Clear();
            AndroidHost.ExternalIntents.Clear();
            DeviceStandIn.OpenedUris.Clear();
            if (PopupNavigation.Instance.PopupStack.Count > 0) await PopupNavigation.Instance.PopAllAsync(false);
            var site = Server.Services.GetRequiredService<TalsafenServer.Store>().Data["locations"].AsArray().First(l => l["site_id"].ToString() == "1");
            DeviceStandIn.SetLocation(double.Parse(site["latitude"].ToString(), CultureInfo.InvariantCulture), double.Parse(site["longitude"].ToString(), CultureInfo.InvariantCulture));
            if (freshPhone) DeviceStandIn.DataFolder = Path.Combine(Path.GetTempPath(), "apptests-" + Guid.NewGuid().ToString("N"));
            AndroidHost.StartApplication(typeof(Droid.KickbackApplication));
            var launcher = typeof(Droid.MainActivity).Assembly.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            AndroidHost.StartActivity(new Intent(AndroidHost.AppContext, launcher));
            // The new app's pages, not those the last app left.
            await Until(() => Xamarin.Forms.Application.Current != before
                && (Top is Views.LandingPage && tried && !dialogs.IsLoading || Top is Views.TutorialPopupPage || !freshPhone && Top is Views.DashboardPage));
            dialogs.Changed -= seen;
        }

        // Signs in through the login screen, as a member types it, and waits for the dashboard.
        public async Task SignIn(string card = Pat, string lastName = "Tester", string pin = "1234", bool freshPhone = true)
        {
            if (freshPhone) await Launch();
            await Go("login");
            var vm = (ViewModels.LoginViewModel)Top.BindingContext;
            vm.CardNumber = card;
            vm.LastName = lastName;
            vm.Password = pin;
            Assert.True(vm.SubmitCommand.CanExecute());
            vm.SubmitCommand.Execute();
            // A fresh phone shows the tutorial once the dashboard opens.
            if (freshPhone) await Until(() => Top is Views.TutorialPopupPage);
            if (freshPhone) ((ViewModels.TutorialPopupViewModel)Top.BindingContext).CloseCommand.Execute();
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

        public static async Task Until(Func<bool> done, int ms = 10000, Func<string> what = null)
        {
            for (var t = 0; !Safe(done); t += 20)
            {
                if (t > ms) Assert.Fail(what?.Invoke() + " timed out; top page: " + Top?.GetType().Name);
                await Task.Delay(20);
            }
        }

        static bool Safe(Func<bool> f) { try { return f(); } catch (Exception) { return false; } }

        public void Dispose()
        {
            s_main.Send(_ => { foreach (var a in AndroidHost.Activities.ToList()) a.Finish(); }, null);
            Server.StopAsync().GetAwaiter().GetResult();
        }
    }
}
