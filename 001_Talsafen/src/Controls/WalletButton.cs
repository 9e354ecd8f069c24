using Xamarin.Forms;

namespace Talsafen.Controls
{
    /// <summary>
    /// The "add to wallet" image button; a distinct type so the platform can style it.
    /// </summary>
    public class WalletButton : ImageButton
    {
    }
}
