/*
 * Holds the only analytics user property name here, the card number.
 */
namespace Talsafen.Helpers {
  public static class AnalyticsUserPropertyId {
    public const string CARD_NUMBER = "card_number";
  }
}
