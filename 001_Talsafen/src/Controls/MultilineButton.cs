using Xamarin.Forms;

namespace Talsafen.Controls
{
    /// <summary>
    /// Button whose text may wrap onto several lines; a distinct type so the platform can render
    /// it that way.
    /// </summary>
    public class MultilineButton : Button
    {
    }
}
