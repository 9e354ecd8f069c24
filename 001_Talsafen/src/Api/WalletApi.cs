using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Talsafen.Extensions;
using Talsafen.Helpers;
using Talsafen.Models;
using Talsafen.Resx;

namespace Talsafen.Api
{
  /// <summary>
  /// Asks the pass generator (Settings.PassGeneratorBaseUrl plus the wallet's endpoint) for a
  /// wallet pass of the card. Google's reply body is the pass id to open in the wallet.
  /// </summary>
  public class WalletApi : IWalletApi
  {
    static readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

    public Task<HttpResponseMessage> GenerateAppleCard(string cardNumber, string barcodeNumber, string firstName) =>
      Post(Settings.AppleWalletEndpoint, new List<NameValue> {
        new NameValue(ApiField.CARDNUMBER, cardNumber),
        new NameValue(ApiField.BARCODE, barcodeNumber),
        new NameValue(ApiField.FIRST_NAME, firstName)
      });

    public Task<HttpResponseMessage> GenerateGooglePass(string cardNumber, string barcode) =>
      Post(Settings.GoogleWalletEndpoint, new List<NameValue> {
        new NameValue(ApiField.CARDNUMBER, cardNumber),
        new NameValue(ApiField.BARCODE, barcode)
      });

    Task<HttpResponseMessage> Post(string endpoint, List<NameValue> fields)
    {
      fields.AddIfNotNull("program", Settings.ProgramName);
      var url = (Settings.PassGeneratorBaseUrl ?? "").TrimEnd('/') + "/" + (endpoint ?? "").TrimStart('/');
      var content = new StringContent(fields.ToPost(), System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
      return _httpClient.PostAsync(url, content);
    }
  }
}
