/*
 * Sends a field list to the loyalty server as one form-urlencoded POST and returns the body, raw
 * from Request or deserialized from Call. After a 401, Request renews the token through ReLogIn,
 * with concurrent calls sharing one renewal, and resends only when the token changed. A final 401
 * comes back as a status body, while other failures throw. The RestClient is created on first use
 * and rebuilt whenever the configured base URL changes.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;
using Talsafen.Configuration;
using Talsafen.Extensions;
using Talsafen.Models;

namespace Talsafen.Api
{
  /// <summary>
  /// Posts the fields form-urlencoded to the configured loyalty endpoint, with the bearer token
  /// once there is one. On HTTP 401 it logs in again through ReLogIn and retries once.
  /// </summary>
  public class RestRpc : IRestRpc
  {
    readonly INetworkManager _networkManager;
    RestClient _client;
    string _clientBase;
    Task<bool> _pendingReLogIn;

    public RestRpc(INetworkManager networkManager)
    {
      _networkManager = networkManager;
    }

    public string Token { get; set; }

    /// <summary>
    /// Renews Token (KickbackApi sets it to LogInWithSavedParams(true)).
    /// </summary>
    public Func<Task<bool>> ReLogIn { get; set; }

    public int TimeoutMs { get; set; } = 30_000;

    public async Task<R> Call<R>(List<NameValue> nvc, string path = null) where R : class
    {
      var json = await Request(nvc, path);
      return string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject<R>(json);
    }

    public async Task<string> Request(List<NameValue> nvc, string path = null)
    {
      var response = await Send(nvc, path);
      // Comparing with sentToken stops a failed or token-less re-login from resending the same
      // rejected request; at most one retry happens per call.
      if (response.StatusCode == HttpStatusCode.Unauthorized && ReLogIn != null)
      {
        var sentToken = Token;
        if (await ReLogInOnce() && Token != sentToken)
          response = await Send(nvc, path);
      }
      // Still 401: an empty body becomes a synthesized InvalidToken status, so callers read it
      // like any other server refusal.
      if (response.StatusCode == HttpStatusCode.Unauthorized)
        return string.IsNullOrWhiteSpace(response.Content)
          ? JsonConvert.SerializeObject(new { status = (int)KickbackStatusCode.InvalidToken, message = "Unauthorized" })
          : response.Content;
      // The message is the HTTP status when a response arrived, else the transport error;
      // KickbackApi's Call turns this exception into HttpException.
      if (!response.IsSuccessful)
        throw new HttpRequestException(response.ResponseStatus == ResponseStatus.Completed
            ? $"HTTP {(int)response.StatusCode} {response.StatusDescription}"
            : response.ErrorMessage ?? response.ResponseStatus.ToString(),
          response.ErrorException);
      return response.Content;
    }

    // Calls that get 401 together share one re-login.
    async Task<bool> ReLogInOnce()
    {
      // The first caller starts ReLogIn and clears the slot when it ends, whether it succeeded or
      // threw; callers arriving meanwhile await the same task.
      var pending = _pendingReLogIn;
      if (pending == null)
      {
        pending = _pendingReLogIn = ReLogIn();
        try { return await pending; }
        finally { _pendingReLogIn = null; }
      }
      return await pending;
    }

    Task<RestResponse> Send(List<NameValue> nvc, string path)
    {
      var request = new RestRequest(path ?? "", Method.Post);
      if (!string.IsNullOrEmpty(Token))
        request.AddHeader("Authorization", "Bearer " + Token);
      request.AddStringBody(nvc.ToPost(), "application/x-www-form-urlencoded");
      return Client().ExecuteAsync(request);
    }

    RestClient Client()
    {
      var baseUrl = _networkManager.ApiConfiguration.ApiUriBase;
      // Proxy and TimeoutMs are read only here, so changes to them take effect only when the base
      // URL changes and the client is rebuilt.
      if (_client == null || _clientBase != baseUrl)
      {
        var options = new RestClientOptions(baseUrl) { MaxTimeout = TimeoutMs };
        var proxy = _networkManager.GetProxy();
        if (proxy != null)
          options.Proxy = proxy;
        _client?.Dispose();
        _client = new RestClient(options);
        _clientBase = baseUrl;
      }
      return _client;
    }
  }
}
