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
        public string Url;

        public async Task InitializeAsync()
        {
            Xamarin.Essentials.DeviceStandIn.DataFolder = Path.Combine(Path.GetTempPath(), "kbtests-" + Guid.NewGuid().ToString("N"));
            App = await TalsafenServer.Program.StartAsync("http://127.0.0.1:0");
            Url = TalsafenServer.Program.BaseUrl(App);
        }

        public async Task DisposeAsync()
        {
            await App.StopAsync();
            try { Directory.Delete(Xamarin.Essentials.DeviceStandIn.DataFolder, true); } catch (IOException) { }
        }
    }

    // The app's own seam: the platform's configuration service fills the network manager.
    class TestApiConfiguration : IApiConfigurationService
    {
        readonly string _url;
        public TestApiConfiguration(string url) => _url = url;
        public void SetupApiConfigurations(INetworkManager nm) =>
            nm.AddApiConfiguration(new ApiConfiguration { Username = "app", Password = "app-secret", ApiUriBase = _url + "/rpc", Program = "talsafen" }, "default");
    }

    // KickbackApi over RestRpc and NetworkManager, joined as App.RegisterTypes does, against the stand-in server.
    [Collection("app")]
    public class KickbackApiTests : IClassFixture<LoyaltyServer>
    {
        const string Pat = "7000000000000001", Sam = "7000000000000002";
        static readonly BoundingBox Usa = new BoundingBox { NorthernLatitude = 49.5, SouthernLatitude = 24.5, WesternLongitude = -125, EasternLongitude = -66.5 };

        readonly LoyaltyServer _server;
        readonly RestRpc _rpc;
        readonly SecureStorageImplementation _storage = new SecureStorageImplementation();
        readonly KickbackApi _api;

        public KickbackApiTests(LoyaltyServer server)
        {
            _server = server;
            var nm = new NetworkManager(new TestApiConfiguration(server.Url));
            _rpc = new RestRpc(nm);
            _api = new KickbackApi(UserDialogs.Instance, null, null, null, null, _rpc, nm, _storage);
            _api.IsLoggedIn = false;
        }

        static List<NameValue> Fields(params string[] nv) =>
            Enumerable.Range(0, nv.Length / 2).Select(i => new NameValue(nv[2 * i], nv[2 * i + 1])).ToList();

        async Task SignIn(string card, string lastName, string pin)
        {
            await _storage.SetAsync(StorageId.CardNumber, card);
            await _storage.SetAsync(StorageId.LastName, lastName);
            await _storage.SetAsync(StorageId.Password, pin);
            Assert.True(await _api.LogInWithSavedParams());
        }

        [Fact]
        public async Task EnrolRegistersOnceAndDispensesCards()
        {
            var reg = await _api.Register(Fields("cardnumber", "7000000000000444", "PIN", "2222", "LastName", "Lee", "mobile", "5555550144", "Zip", "60601"));
            Assert.True(reg.Succeeded, reg.Message);
            Assert.Equal("7000000000000444", reg.CardNumber);
            Assert.Equal(KickbackStatusCode.AlreadyEnrolled, (await _api.Register(Fields("cardnumber", "7000000000000444", "PIN", "1", "LastName", "Lee", "Zip", "1"))).StatusCode);
            var dispensed = await _api.RegisterAndDispense(Fields("PIN", "3333", "LastName", "Ng", "Zip", "60601"));
            Assert.True(dispensed.Succeeded, dispensed.Message);
            Assert.StartsWith("7000", dispensed.CardNumber);
            Assert.Equal(KickbackStatusCode.Success, (await _api.CheckRegistered(dispensed.CardNumber)).StatusCode);
        }

        [Fact]
        public async Task SignInKeepsTheTokenAndBadPinIsRefused()
        {
            var bad = await _api.Login(Fields("cardnumber", Pat, "LastName", "Tester", "PIN", "9999"));
            Assert.Equal(KickbackStatusCode.FatalError, bad.StatusCode);
            Assert.False(_api.IsLoggedIn);
            Assert.Null(_rpc.Token);

            var changed = new List<string>();
            _api.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            var ok = await _api.Login(Fields("mobile", "5555550101", "LastName", "Tester", "PIN", "1234"));
            Assert.True(ok.Succeeded, ok.Message);
            Assert.Equal(Pat, ok.CardNumber);
            Assert.Equal(ok.Token, _rpc.Token);
            Assert.Equal(ok.Token, await _storage.GetAsync(StorageId.Token));
            Assert.True(_api.IsLoggedIn);
            Assert.Contains(nameof(KickbackApi.IsLoggedIn), changed);
        }

        [Fact]
        public async Task NotEnrolledCardsAndPhonesAreToldApart()
        {
            Assert.Equal(KickbackStatusCode.NotEnrolled, (await _api.CheckRegistered("7000000000000555")).StatusCode);
            Assert.Equal(KickbackStatusCode.NotEnrolled, (await _api.Login(Fields("cardnumber", "7000000000000555", "LastName", "X", "PIN", "1"))).StatusCode);
            Assert.Equal(KickbackStatusCode.NotEnrolled, (await _api.CardFromPhone("5555559999")).StatusCode);
            Assert.Equal(KickbackStatusCode.CanceledOrInvalidCard, (await _api.CheckRegistered("123")).StatusCode);
            Assert.Equal(Pat, (await _api.CardFromPhone("555-555-0101")).Data.CardNumber);
        }

        [Fact]
        public async Task EnrolWithAPhoneAlreadyInUseIsDuplicatePhone()
        {
            var dup = await _api.RegisterUniquePhone(Fields("PIN", "1111", "LastName", "X", "mobile", "5555550101", "Zip", "60601"));
            Assert.Equal(KickbackStatusCode.DuplicatePhone, dup.StatusCode);
        }

        [Fact]
        public async Task BalanceOfAMember()
        {
            var bal = await _api.GetBalance(Pat);
            Assert.True(bal.Succeeded, bal.Message);
            Assert.Equal("250", bal.Data.Balance);
        }

        [Fact]
        public async Task OffersOfTheMemberInTheBoxAndTheirLocations()
        {
            await SignIn(Pat, "Tester", "1234");
            var offers = await _api.GetCardholderOffersLocationsInBox(Pat, Usa);
            Assert.True(offers.Succeeded, offers.Message);
            Assert.Contains(offers.Data, o => o.Id == "101");
            Assert.DoesNotContain(offers.Data, o => o.Id == "103");
            Assert.Contains((await _api.GetCardholderOffersLocationsInBox(Pat, Usa, "both")).Data, o => o.Id == "103");
            Assert.DoesNotContain((await _api.GetPublicOffers()).Data, o => o.Id == "105");
            var texas = new BoundingBox { NorthernLatitude = 31, SouthernLatitude = 30, WesternLongitude = -98, EasternLongitude = -97 };
            var where = await _api.GetLocationsForOfferInBox(Pat, "T101", texas);
            Assert.Equal("2", Assert.Single(where.Data).SiteId);
        }

        [Fact]
        public async Task ClipMarksTheOfferClippedAndUnclips()
        {
            await SignIn(Pat, "Tester", "1234");
            Assert.True((await _api.UpdateClips(Pat, "102", "add")).Succeeded);
            Assert.True((await _api.GetCardholderOffersLocationsInBox(Pat, Usa)).Data.Single(o => o.Id == "102").Clipped);
            Assert.True((await _api.UpdateClips(Pat, "102", "remove")).Succeeded);
            Assert.False((await _api.GetCardholderOffersLocationsInBox(Pat, Usa)).Data.Single(o => o.Id == "102").Clipped);
            Assert.Equal(KickbackStatusCode.FatalError, (await _api.UpdateClips(Pat, "999", "add")).StatusCode);
        }

        [Fact]
        public async Task LocationsInABoxAreOnlyThoseInside()
        {
            var box = new BoundingBox { NorthernLatitude = 40, SouthernLatitude = 38, WesternLongitude = -110, EasternLongitude = -80 };
            var locs = await _api.GetLocationsInBox(box);
            Assert.True(locs.Succeeded, locs.Message);
            var ids = locs.D.Results.Select(l => l.SiteId).OrderBy(x => x).ToList();
            Assert.Equal(new[] { "1", "3", "4", "7" }, ids);
            Assert.Equal(2, (await _api.GetLocationsInBox(box, 1, 2)).D.Results.Count());
        }

        [Fact]
        public async Task HistoryListsIssuesAndRedemptions()
        {
            await SignIn(Pat, "Tester", "1234");
            var issues = await _api.GetIssues(Pat, null, null, null);
            Assert.True(issues.Succeeded, issues.Message);
            Assert.Contains(issues.Data, i => i.Name == "Purchase" && i.Points == "120" && i.DateTime == new DateTime(2026, 11, 2, 9, 15, 0));
            var redeemed = await _api.GetRedeem(Pat, null, null, null);
            Assert.Equal("Free Coffee", Assert.Single(redeemed.Data).Name);
        }

        [Fact]
        public async Task ProfileUpdateIsSeenByGetInfo()
        {
            var upd = await _api.Update(Sam, "4321", Fields("City", "Chicago", "Email", "sam@example.org"));
            Assert.True(upd.Succeeded, upd.Message);
            var info = await _api.GetInfo(Sam, "4321", "Rivera", null);
            Assert.Equal("Chicago", info.Data["City"]);
            Assert.Equal("sam@example.org", info.Data["Email"]);
            Assert.False(info.Data.ContainsKey("PIN"));
            Assert.Equal(KickbackStatusCode.FatalError, (await _api.Update(Sam, "0000", Fields("City", "Nowhere"))).StatusCode);
        }

        [Fact]
        public async Task PromoCodeAddsPointsOnce()
        {
            await SignIn(Sam, "Rivera", "4321");
            var before = int.Parse((await _api.GetBalance(Sam)).Data.Balance);
            Assert.True((await _api.ApplyPromoCode(Sam, "bonus100")).Succeeded);
            Assert.Equal(before + 100, int.Parse((await _api.GetBalance(Sam)).Data.Balance));
            Assert.Equal(KickbackStatusCode.FatalError, (await _api.ApplyPromoCode(Sam, "BONUS100")).StatusCode);
            Assert.Equal(KickbackStatusCode.FatalError, (await _api.ApplyPromoCode(Sam, "NOSUCH")).StatusCode);
        }

        [Fact]
        public async Task StaleTokenLogsInAgainWithTheSavedParameters()
        {
            await SignIn(Pat, "Tester", "1234");
            var first = _rpc.Token;
            var store = _server.App.Services.GetRequiredService<TalsafenServer.Store>();
            lock (store.Lock) store.Tokens.Clear();

            var info = await _api.GetInfo(Pat, null, null, null);
            Assert.True(info.Succeeded, info.Message);
            Assert.Equal("Tester", info.Data["LastName"]);
            Assert.NotEqual(first, _rpc.Token);
            Assert.True(_api.IsLoggedIn);

            await _storage.SetAsync(StorageId.Password, "0000");
            lock (store.Lock) store.Tokens.Clear();
            Assert.Equal(KickbackStatusCode.InvalidToken, (await _api.GetInfo(Pat, null, null, null)).StatusCode);
            Assert.False(_api.IsLoggedIn);
        }
    }
}
