/*
 * Subclasses the Xamarin.Forms Button without adding any members, so it behaves like Button.
 */
using Xamarin.Forms;

namespace Talsafen.Controls
{
    public class NormalButton : Button
    {
        public NormalButton()
        {
        }
    }
}
