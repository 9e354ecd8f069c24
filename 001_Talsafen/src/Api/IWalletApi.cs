/*
 * Declares two wallet pass requests, an Apple card and a Google pass, each returning the raw HTTP
 * response.
 */
using System.Threading.Tasks;

namespace Talsafen.Api
{
  public interface IWalletApi
  {
    Task<System.Net.Http.HttpResponseMessage> GenerateAppleCard(string cardNumber, string barcodeNumber, string firstName);
    Task<System.Net.Http.HttpResponseMessage> GenerateGooglePass(string cardNumber, string barcode);
  }
}
