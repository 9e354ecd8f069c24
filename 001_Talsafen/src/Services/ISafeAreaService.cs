/*
 * Declares one read-only Thickness property holding the safe-area insets.
 */
using Xamarin.Forms;

namespace Talsafen.Services
{
    public interface ISafeAreaService
    {
        Thickness SafeAreaInsets { get; }
    }
}
