/*
 * Subclasses the Xamarin.Forms Frame without adding any members, so it behaves like Frame.
 */
using Xamarin.Forms;

namespace Talsafen.Controls
{
    public class CustomFrame : Frame
    {
        public CustomFrame()
        {

        }



    }
}
