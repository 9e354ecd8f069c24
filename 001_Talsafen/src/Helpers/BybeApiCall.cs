/*
 * Call names for the three Bybe requests: offers, clips and stores.
 */
namespace Talsafen.Helpers {
  public static class BybeApiCall {
    public const string OFFERS = "offers";
    public const string CLIPS = "clips";
    public const string STORES = "stores";
  }
}
