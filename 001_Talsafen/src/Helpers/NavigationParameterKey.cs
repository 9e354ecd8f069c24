/*
 * Keys for navigation parameters: four are internal to the assembly and four are public.
 */
namespace Talsafen.Helpers {
  public static class NavigationParameterKey {
    internal const string SOURCE = "source";
    internal const string TERMS_ACCEPTED = "terms_accepted";
    internal const string TITLE = "title";
    /// <summary>
    /// The key text is "destination", so it does not follow the constant's name.
    /// </summary>
    internal const string SUBMIT_BUTTON_TEXT = "destination";
    public const string CLUB = "club";
    public const string OFFER = "offer";
    public const string OFFERS_FILTER = nameof(OFFERS_FILTER);
    public const string CARD_NUMBER = "card_number";
  }
}
