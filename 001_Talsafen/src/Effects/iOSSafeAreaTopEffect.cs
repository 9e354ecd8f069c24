/*
 * Routes a named platform effect about the iOS top safe area.
 */
using Xamarin.Forms;

namespace Talsafen.Effects
{
    public class iOSSafeAreaTopEffect : RoutingEffect
    {
        public iOSSafeAreaTopEffect():base("com.calrivio.iOSSafeAreaTopEffect")
        {
        }
    }
}
