/*
 * Converts a physical pixel count to Xamarin.Forms units by dividing by the display density; for
 * example, 300 px at density 3 gives 100.
 */
using Xamarin.Essentials;

namespace Talsafen.Droid.Helpers
{
    public static class AndroidExtensions
    {
        public static double ToFormsScreenValue(this int androidScreenValue) => androidScreenValue / DeviceDisplay.MainDisplayInfo.Density;
    }
}
