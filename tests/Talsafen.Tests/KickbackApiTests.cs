/*
 * Exercises KickbackApi sign-in and token renewal end to end against a locally started server. The
 * LoyaltyServer fixture starts the server once per test class and points the device data folder at
 * a new temporary directory. Each test then builds its own NetworkManager, RestRpc and KickbackApi
 * chain, with TestApiConfiguration handing the server URL to the network manager. Tests reach into
 * the server's Store to clear issued tokens, which makes the client's token stale and drives the
 * re-login path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Talsafen.Api;
using Talsafen.Configuration;
using Talsafen.Helpers;
using Talsafen.Models;
using Talsafen.Services;
using Xamarin.Essentials.Implementation;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Talsafen.Tests
{
    // One stand-in server per class on a free loopback port, and a fresh device data folder.
    public sealed class LoyaltyServer : IAsyncLifetime
    {
        public WebApplication App;
        /// <summary>
        /// Set by InitializeAsync; the port is chosen when the server starts, so the URL is read
        /// back from the running app rather than known in advance.
        /// </summary>
        public string Url;

        public async Task InitializeAsync()
        {
            // A GUID in the folder name gives each fixture instance its own directory under the
            // temp path, and it is assigned before the server starts.
            Xamarin.Essentials.DeviceStandIn.DataFolder = Path.Combine(Path.GetTempPath(), "kbtests-" + Guid.NewGuid().ToString("N"));
            // Port 0 asks the operating system for any free port.
            App = await TalsafenServer.Program.StartAsync("http://127.0.0.1:0");
            Url = TalsafenServer.Program.BaseUrl(App);
        }

        public async Task DisposeAsync()
        {
            await App.StopAsync();
            // Cleanup is best effort: an IOException, such as a file still held open, leaves the
            // folder behind instead of failing the run.
            try { Directory.Delete(Xamarin.Essentials.DeviceStandIn.DataFolder, true); } catch (IOException) { }
        }
    }

    // The app's own seam: the platform's configuration service fills the network manager.
    class TestApiConfiguration : IApiConfigurationService
    {
        readonly string _url;
        public TestApiConfiguration(string url) => _url = url;
        /// <summary>
        /// Registers a single configuration under the key "default", with the RPC endpoint at the
        /// server URL plus "/rpc".
        /// </summary>
        public void SetupApiConfigurations(INetworkManager nm) =>
            nm.AddApiConfiguration(new ApiConfiguration { Username = "app", Password = "app-secret", ApiUriBase = _url + "/rpc", Program = "talsafen" }, "default");
    }

    // KickbackApi over RestRpc and NetworkManager, joined as App.RegisterTypes does, against the stand-in server.
    [Collection("app")]
    public class KickbackApiTests : IClassFixture<LoyaltyServer>
    {
        const string Pat = "7000000000000001";

        readonly LoyaltyServer _server;
        readonly RestRpc _rpc;
        readonly SecureStorageImplementation _storage = new SecureStorageImplementation();
        readonly KickbackApi _api;

        /// <summary>
        /// xUnit constructs the class once per test, so each test starts with a fresh client chain
        /// and a signed-out API while sharing the one server fixture.
        /// </summary>
        public KickbackApiTests(LoyaltyServer server)
        {
            _server = server;
            var nm = new NetworkManager(new TestApiConfiguration(server.Url));
            _rpc = new RestRpc(nm);
            _api = new KickbackApi(UserDialogs.Instance, null, null, null, null, _rpc, nm, _storage);
            _api.IsLoggedIn = false;
        }

        /// <summary>
        /// Turns alternating name/value strings into NameValue pairs: six strings give three pairs,
        /// and an odd trailing string is dropped by the integer division.
        /// </summary>
        static List<NameValue> Fields(params string[] nv) =>
            Enumerable.Range(0, nv.Length / 2).Select(i => new NameValue(nv[2 * i], nv[2 * i + 1])).ToList();

        /// <summary>
        /// Goes through the saved-parameter path, so the card, last name and PIN stay in storage
        /// for later automatic re-login.
        /// </summary>
        async Task SignIn(string card, string lastName, string pin)
        {
            await _storage.SetAsync(StorageId.CardNumber, card);
            await _storage.SetAsync(StorageId.LastName, lastName);
            await _storage.SetAsync(StorageId.Password, pin);
            Assert.True(await _api.LogInWithSavedParams());
        }

        [Fact]
        public async Task SignInKeepsTheTokenAndBadPinIsRefused()
        {
            var bad = await _api.Login(Fields("cardnumber", Pat, "LastName", "Tester", "PIN", "9999"));
            Assert.Equal(KickbackStatusCode.FatalError, bad.StatusCode);
            Assert.False(_api.IsLoggedIn);
            Assert.Null(_rpc.Token);

            // Subscribed only after the refused attempt, so the list records changes raised by the
            // successful sign-in alone.
            var changed = new List<string>();
            _api.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            // Signs in by phone rather than card; the server answers with the card number linked
            // to that phone.
            var ok = await _api.Login(Fields("mobile", "5555550101", "LastName", "Tester", "PIN", "1234"));
            Assert.True(ok.Succeeded, ok.Message);
            Assert.Equal(Pat, ok.CardNumber);
            Assert.Equal(ok.Token, _rpc.Token);
            Assert.Equal(ok.Token, await _storage.GetAsync(StorageId.Token));
            Assert.True(_api.IsLoggedIn);
            Assert.Contains(nameof(KickbackApi.IsLoggedIn), changed);
        }

        [Fact]
        public async Task StaleTokenLogsInAgainWithTheSavedParameters()
        {
            await SignIn(Pat, "Tester", "1234");
            var first = _rpc.Token;
            var store = _server.App.Services.GetRequiredService<TalsafenServer.Store>();
            // Clearing the server's tokens under its lock invalidates the token the client still
            // holds.
            lock (store.Lock) store.Tokens.Clear();

            // Succeeds only if the client notices the rejected token, logs in again with the saved
            // card, last name and PIN, and retries with the new token.
            var info = await _api.GetInfo(Pat, null, null, null);
            Assert.True(info.Succeeded, info.Message);
            Assert.Equal("Tester", info.Data["LastName"]);
            Assert.NotEqual(first, _rpc.Token);
            Assert.True(_api.IsLoggedIn);

            // With a wrong saved PIN the renewal login fails, so the call reports InvalidToken and
            // the API drops to signed out.
            await _storage.SetAsync(StorageId.Password, "0000");
            lock (store.Lock) store.Tokens.Clear();
            Assert.Equal(KickbackStatusCode.InvalidToken, (await _api.GetInfo(Pat, null, null, null)).StatusCode);
            Assert.False(_api.IsLoggedIn);
        }
    }
}
