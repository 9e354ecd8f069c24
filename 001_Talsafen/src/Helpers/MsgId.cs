/*
 * Message keys as strings. Every key except UpdateMap equals its own name through nameof;
 * UpdateMap holds the spaced text "Update Map".
 */
namespace Talsafen.Helpers {
  public static class MsgId {
    public const string ClickTabIndex = nameof(ClickTabIndex);
    public const string ScrollToError = nameof(ScrollToError);
    public const string UpdateMap = "Update Map";
    public const string KeyboardToggled = nameof(KeyboardToggled);
    public const string UserLoggedOut = nameof(UserLoggedOut);
    public const string ResetShownOffers = nameof(ResetShownOffers);
    public const string ScrollUpResetShownOffers = nameof(ScrollUpResetShownOffers);
  }
}
