/*
 * Snake-case field names for Bybe requests: an offer id, a retailer identifier, a consumer, and a
 * latitude and longitude pair.
 */
namespace Talsafen.Helpers {
  public static class BybeApiField {
    public const string OFFER_ID = "offer_id";
    public const string RETAILER_ID = "retailer_identifier";
    public const string CONSUMER = "consumer";
    public const string LATITUDE = "latitude";
    public const string LONGITUDE = "longitude";
  }
}
