/*
 * Builds the address used to open the offer web app in a webview. That address needs an access
 * token, which AccessToken fetches on first use through GetBearerToken, a client-credentials form
 * POST, and then caches in _accessToken. GetOffersUrl appends the subscription key and the token,
 * then the hashed user token when there is one, then the device position when it can be read. If
 * no token can be fetched, GetOffersUrl returns null.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Talsafen.Exceptions;
using Talsafen.Resx;
using Talsafen.Services;
using Prism.AppModel;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Forms.Maps;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using Acr.UserDialogs;
using System.Web;

namespace Talsafen.Api {
  /// <summary>
  /// TalrizoApi contains calls for managing Talrizo's Offer Discovery API (ODA)
  /// </summary>
  public class TalrizoApi : ApiBase, ITalrizoApi {

    readonly IUserService _userService;
    readonly ILocationService _locationService;

    const string AUTH_URL = "https://api.insightsc3m.com/talrizo/oauth2/v2.0/token";
    const string ODA_URL = "https://api.insightsc3m.com/rdcapp/index.html";

    IKickbackApi _kickbackApi;
    readonly RestClient _restClient;

    #region Constructors
    public TalrizoApi(IKickbackApi kickbackApi, IUserDialogs userDialogs,
      INavigationService navigationService, ICrashLog crashLog, IUserService userService,
      ILocationService locationService, IPageDialogService pageDialogService, IAnalyticsService analyticsService) : base(userDialogs, navigationService, crashLog, pageDialogService, analyticsService) {

      _userService = userService;
      _locationService = locationService;
      _kickbackApi = kickbackApi;

      // MaxTimeout is in milliseconds, so each request gets ten seconds.
      var options = new RestClientOptions(ODA_URL) {
        MaxTimeout = 10_000
      };
      _restClient = new RestClient(options);
      _restClient.UseNewtonsoftJson();
    }

    ~TalrizoApi() {
      _restClient.Dispose();
    }
    #endregion Constructors

    /// <summary>
    /// Get the full url (including authorization key) required to open the ODA in a webview
    /// </summary>
    /// <returns>
    /// Returns the fully assemble url.
    /// </returns>
    public async Task<string> GetOffersUrl() {
      // Reading AccessToken may block on a token request; null means no token could be fetched.
      if (AccessToken == null) {
        return null;
      }
      // The result ends like ?subscription-key=K&access-token=T&loyalty_id=H&lat=45.5&lon=-73.6,
      // where loyalty_id, lat and lon appear only when available.
      string url = "https://api.insightsc3m.com/rdcapp/index.html?subscription-key="
        + Settings.TalrizoODAKey + "&access-token=" + AccessToken;
      if (!string.IsNullOrWhiteSpace(_userService.HashedUserToken)) {
        url += "&loyalty_id=" + _userService.HashedUserToken;
      }
      var result = await _locationService.TryGetGpsPosition(new Permissions.LocationWhenInUse());
      if (result.Succeeded) {
        Position position = result.Data;
        // InvariantCulture keeps the decimal point, so a device set to a French locale still
        // writes 45.5 rather than 45,5.
        url += string.Format(CultureInfo.InvariantCulture, "&lat={0}&lon={1}",
          position.Latitude,
          position.Longitude);
      }
      return url;
    }

    #region AccessToken
    private string _accessToken;
    private string AccessToken {
      get {
        // Only an empty or whitespace value triggers a fetch, so a failed fetch that left null is
        // retried on the next read, while a good token is reused.
        if (string.IsNullOrWhiteSpace(_accessToken)) {
          _accessToken = GetBearerToken();
        }
        return _accessToken;
      }
    }
    public string GetBearerToken() {
      try {
        // The request uses an absolute address, which takes the place of the client's base; only
        // the client secret is URL-encoded in the form body.
        var request = new RestRequest(AUTH_URL, Method.Post)
          .AddHeader("Ocp-Apim-Subscription-Key", Settings.TalrizoOAuthKey)
          .AddHeader("content-type", "application/x-www-form-urlencoded")
          .AddHeader("Cache-Control", "no-cache")
          .AddBody($"grant_type=client_credentials&client_id={Settings.TalrizoClientId}&client_secret={HttpUtility.UrlEncode(Settings.TalrizoClientSecret)}&scope=https://api.insightsc3m.com/.default");
        var tokenResponse = _restClient.Post<TokenResponse>(request);
        return tokenResponse?.AccessToken;
      } catch (Exception e) {
        // Failures go through the base class handler, and the null returned here makes
        // GetOffersUrl return null.
        WarnNoInternetThenOtherExeption(e, "", "Talrizo GetBearerToken", _kickbackApi.IsLoggedIn);
        return null;
      }
    }
    #endregion AccessToken
  }

  #region classes
  /// <summary>
  /// Maps the snake_case fields of the token reply.
  /// </summary>
  public class TokenResponse {
    [JsonProperty("token_type")]
    public string TokenType { get; set; }
    [JsonProperty("access_token")]
    public string AccessToken { get; set; }
  }
  #endregion classes
}
