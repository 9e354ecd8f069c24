/*
 * Exposes the screen's safe-area insets and whether notifications are enabled.
 */
using Xamarin.Forms;

namespace Talsafen.Services
{
    public interface IPlatformService
    {
        Thickness SafeAreaInsets { get; }
        bool IsNotificationEnabled();
    }
}
