/*
 * Declares four routing effects, each bound by a fixed resolution name to a platform
 * implementation registered under that group and name. On a platform without a matching
 * registration, attaching one to an element's Effects has no visible result.
 */
using Xamarin.Forms;

namespace Talsafen.Effects
{
    public class iOSSafeAreaEffect : RoutingEffect
    {
        public iOSSafeAreaEffect() : base("com.calrivio.iOSSafeAreaEffect")
        {
        }
    }

    public class BottomButtonKeyboardShiftEffect : RoutingEffect
    {
        public BottomButtonKeyboardShiftEffect() : base("com.calrivio.BottomButtonKeyboardShiftEffect")
        {
        }
    }

    public class NoShiftEffect : RoutingEffect
    {
        public NoShiftEffect() : base("com.calrivio.NoShiftEffect")
        {
        }
    }

    public class ShowHidePasswordEffect : RoutingEffect
    {
        public ShowHidePasswordEffect() : base("com.calrivio.ShowHidePasswordEffect")
        {
        }
    }
}
