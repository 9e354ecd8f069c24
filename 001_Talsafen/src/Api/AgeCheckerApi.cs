/*
 * Sends age-verification requests to a remote HTTP service and reads back their status.
 * AgeVerificationRequest is the JSON body: it takes its credentials and default options from
 * Settings when built, and each create call only sets its Data. Both CreateVerification overloads
 * POST that body to the create endpoint, while GetStatus sends a GET to status/{uuid}. All three
 * share one HttpClient whose base address is set once from Settings. On a non-success status each
 * call reads the body as an error response and throws HttpRequestException; otherwise it
 * deserializes the success body into its return type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Talsafen.Models;
using Talsafen.Resx;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Talsafen.Api {
  /// <summary>
  /// Configuration options for {@link AgeCheckerApi}.
  /// </summary>
  [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
  public class AgeVerificationRequest {
    /// <summary>
    /// Read from Settings when the object is built, so a later change to Settings affects only
    /// requests built after it.
    /// </summary>
    public string Key { get; set; } = Settings.AgeVerificationKey;
    public string Secret { get; set; } = Settings.AgeVerificationSecret;
    /// <summary>
    /// Default options sent with every request unless replaced: min_age 21 and contact_customer
    /// true.
    /// </summary>
    public Dictionary<string, object> Options { get; set; } = new Dictionary<string, object>{{"min_age", 21}, {"contact_customer", true}};
    public Dictionary<string, string> Data { get; set; }
  }

  /// <summary>
  ///  AgeChecker api implementation.
  /// </summary>
  public class AgeCheckerApi : IAgeVerificationApi {
    /// <summary>
    /// Relative endpoints such as status and create resolve against this base, so its path needs a
    /// trailing slash for its last segment to be kept.
    /// </summary>
    private static Uri AgeCheckerUrl = new Uri(Settings.AgeCheckerApiBase);
    private const string StatusEndpoint = "status";
    private const string CreateEndpoint = "create";
    /// <summary>
    /// An error body that is empty or not JSON reads as null, and the HTTP status is reported instead.
    /// </summary>
    private static readonly JsonSerializerSettings ErrorBodySettings = new JsonSerializerSettings { Error = (sender, e) => e.ErrorContext.Handled = true };


    private HttpClient _client;

    public AgeCheckerApi() {
      _client = new HttpClient { BaseAddress = AgeCheckerUrl };
    }

    ~AgeCheckerApi() {
      _client.Dispose();
    }

    /// <summary>
    /// Gets the current status of a verification.
    /// </summary>
    /// <param name="uuid">UUID of the verification.</param>
    public async Task<AgeVerificationStatus> GetStatus(string uuid) {
      // For a uuid of abc123 the request goes to status/abc123 under the base address.
      string uri = StatusEndpoint + "/" + uuid;
      var responseMessage = await _client.GetAsync(uri);
      if (!responseMessage.IsSuccessStatusCode) {
        // A failed call is expected to return an error body; its code and message become the
        // HttpRequestException text, else the HTTP status does.
        var error = JsonConvert.DeserializeObject<AgeVerificationErrorResponse>(await responseMessage.Content?.ReadAsStringAsync(), ErrorBodySettings);
        throw new HttpRequestException(error?.Error == null ? (int)responseMessage.StatusCode + ": " + responseMessage.ReasonPhrase : error.Error.Code + ": " + error.Error.Message);
      }

      // The success body is parsed without ErrorBodySettings, so malformed JSON here throws
      // instead of giving null.
      return JsonConvert.DeserializeObject<AgeVerificationStatus>(await responseMessage.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Creates a verification request.
    /// </summary>
    /// <param name="userInfo">The userinfo associated with this verification</param>
    public async Task<CreateVerificationResponse> CreateVerification(List<NameValue> userInfo) {
      // Checks Settings rather than the request because AgeVerificationRequest takes its key and
      // secret from there.
      if (string.IsNullOrWhiteSpace(Settings.AgeVerificationKey) ||
          string.IsNullOrWhiteSpace(Settings.AgeVerificationSecret)) {
        throw new ArgumentException("Age verification key or secret is missing");
      }
      var request = new AgeVerificationRequest();
      // Each value is the first entry whose Name matches exactly, case included, and a missing
      // entry gives null. Country becomes CA only for the value Canada; anything else, a missing
      // entry included, becomes US. Phone comes from the entry named mobile.
      Dictionary<string, string> data = new Dictionary<string, string> {
        { "address", userInfo.FirstOrDefault(nv => nv.Name == "Address1")?.Value },
        { "city", userInfo.FirstOrDefault(nv => nv.Name == "City")?.Value },
        { "country", userInfo.FirstOrDefault(nv => nv.Name == "Country")?.Value == "Canada" ? "CA" : "US" },
        { "first_name", userInfo.FirstOrDefault(nv => nv.Name == "FirstName")?.Value },
        { "last_name", userInfo.FirstOrDefault(nv => nv.Name == "LastName")?.Value },
        { "state", userInfo.FirstOrDefault(nv => nv.Name == "State")?.Value },
        { "zip", userInfo.FirstOrDefault(nv => nv.Name == "Zip")?.Value },
        { "email", userInfo.FirstOrDefault(nv => nv.Name == "Email")?.Value },
        { "phone", userInfo.FirstOrDefault(nv => nv.Name == "mobile")?.Value }
      };

      // The birth date is parsed with the current culture, and when parsing fails or the entry is
      // missing no dob keys are sent. For example, 1990-03-05 gives dob_day 5, dob_month 3 and
      // dob_year 1990, with no leading zeros.
      if(DateTime.TryParse(userInfo.FirstOrDefault(nv => nv.Name == "BirthDate")?.Value, out DateTime birthdate)) {
        data.Add("dob_day", birthdate.Day.ToString());
        data.Add("dob_month", birthdate.Month.ToString());
        data.Add("dob_year", birthdate.Year.ToString());
      }
      request.Data = data;
      var responseMessage = await _client.PostAsync(CreateEndpoint, new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json"));

      if (!responseMessage.IsSuccessStatusCode) {
        // Same error mapping as in GetStatus.
        var error = JsonConvert.DeserializeObject<AgeVerificationErrorResponse>(await responseMessage.Content?.ReadAsStringAsync(), ErrorBodySettings);
        throw new HttpRequestException(error?.Error == null ? (int)responseMessage.StatusCode + ": " + responseMessage.ReasonPhrase : error.Error.Code + ": " + error.Error.Message);
      }

      return JsonConvert.DeserializeObject<CreateVerificationResponse>(await responseMessage.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Creates a verification request.
    /// </summary>
    /// <param name="verificationData">A dictionary of data representing the user info.</param>
    public async Task<CreateVerificationResponse> CreateVerification(Dictionary<string, string> verificationData) {
      // The dictionary is sent as the data object without the key and secret check that the list
      // overload makes.
      var request = new AgeVerificationRequest();
      request.Data = verificationData;
      var responseMessage = await _client.PostAsync(CreateEndpoint, new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json"));

      if (!responseMessage.IsSuccessStatusCode) {
        var error = JsonConvert.DeserializeObject<AgeVerificationErrorResponse>(await responseMessage.Content?.ReadAsStringAsync(), ErrorBodySettings);
        throw new HttpRequestException(error?.Error == null ? (int)responseMessage.StatusCode + ": " + responseMessage.ReasonPhrase : error.Error.Code + ": " + error.Error.Message);
      }

      return JsonConvert.DeserializeObject<CreateVerificationResponse>(await responseMessage.Content.ReadAsStringAsync());
    }
  }
}
