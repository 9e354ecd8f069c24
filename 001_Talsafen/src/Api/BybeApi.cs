using System;
using System.Threading.Tasks;
using Prism.Navigation;
using Xamarin.Essentials;
using System.Collections.Generic;
using Talsafen.Exceptions;
using Acr.UserDialogs;
using Talsafen.Models.Bybe;
using Talsafen.Resx;
using Talsafen.Services;
using Prism.Services;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Serializers.NewtonsoftJson;

namespace Talsafen.Api {
  /// <summary>
  /// BybeApi contains all calls for Bybe services
  /// </summary>
  public class BybeApi : ApiBase, IBybeApi, IDisposable {

    private readonly RestClient _restClient;

    #region Constructors
    private IUserService _userService;
    private IKickbackApi _kickbackApi;
    public BybeApi(IKickbackApi kickbackApi, IUserDialogs userDialogs,
      INavigationService navigationService, ICrashLog crashLog, IUserService userService, ILocationService locationService, IPageDialogService pageDialogService, IAnalyticsService analyticsService) : base(userDialogs, navigationService, crashLog, pageDialogService, analyticsService) {

      _userService = userService;
      _kickbackApi = kickbackApi;

      // Every request is limited to 10 seconds and sent with basic authentication from Settings.
      var options = new RestClientOptions(Settings.BybeApiBase) { Timeout = 10_000 };
      _restClient = new RestClient(options);
      _restClient.UseNewtonsoftJson();
      var authenticator =
        new HttpBasicAuthenticator(Settings.BybeUserName, Settings.BybePassword);
      _restClient.Authenticator = authenticator;
    }

    record GetOffersResponse(List<BybeOffer> Offers);
    record GetStoresResponse(List<Store> Stores);

    /// <summary>
    /// Gets all offers available from Bybe
    /// </summary>
    /// <returns>
    /// Returns a list of offers on success, null on failure
    /// </returns>
    public async Task<List<BybeOffer>> GetAllOffersAsync() {
      try {
        // The hashed user token is sent as the loyalty id with the extended and off_screen flags.
        var response = await _restClient.GetJsonAsync<GetOffersResponse>("offers",
          new { loyalty_id = _userService.HashedUserToken, extended = true, off_screen = true });
        // A null response or a failure both give null, so callers cannot tell an empty result from
        // an error.
        return response?.Offers;
      } catch (Exception e) {
        WarnNoInternetThenOtherExeption(e, "", "Bybe GetAllOffersAsync", _kickbackApi.IsLoggedIn);
        return null;
      }
    }

    /// <summary>
    /// Gets all stores used by Bybe
    /// </summary>
    /// <returns>
    /// Returns a list of stores on success, null on failure
    /// </returns>
    public async Task<List<Store>> GetAllStoresAsync() {
      try {
        var response = await _restClient.GetJsonAsync<GetStoresResponse>("stores");
        return response?.Stores;
      } catch (Exception e) {
        WarnNoInternetThenOtherExeption(e, "", "Bybe GetAllStoresAsync", _kickbackApi.IsLoggedIn);
        return null;
      }
    }

    public record ClipResponse(Clip Clip);
    /// <summary>
    /// Executes a /clips/ API call
    /// </summary>
    /// <param name="offer">
    /// The offer that's being clipped
    /// </param>
    /// <returns>
    /// Clip will be returned on success, null otherwise
    /// </returns>
    public async Task<Clip> ClipOfferAsync(BybeOffer offer) {
      // An offer already clipped is not sent again and gives null.
      if (offer.Clipped) {
        return null;
      }

      try {
        var request = new RestRequest("clips");
        var body = new {
          clip = new {
            offer_id = offer.Id,
            transaction_id = offer.Id + DateTime.Now.Ticks,
            user = new {
              loyalty_id = _userService.HashedUserToken
            }
          }
        };
        request.AddBody(body);

        var response = await _restClient.PostAsync<ClipResponse>(request);
        return response.Clip;
      } catch (Exception e) {
        // Offline only the toast shows, so the member stays on the offer.
        if (!ToastIfNoInternet(false)) WarnNoInternetThenOtherExeption(e, "", "Bybe ClipOfferAsync", _kickbackApi.IsLoggedIn);
        return null;
      }
    }
    #endregion Constructors

    /// <summary>
    /// Disposes the REST client and suppresses finalization since the client is already released.
    /// </summary>
    public void Dispose() {
      _restClient.Dispose();
      GC.SuppressFinalize(this);
    }
  }
}
