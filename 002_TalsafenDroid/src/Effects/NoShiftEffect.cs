/*
 * Makes the bottom navigation bar found in the element's container show labels on every item, not
 * only on the selected one.
 */
using Android.Views;
using Google.Android.Material.BottomNavigation;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportEffect(typeof(Talsafen.Droid.Effects.NoShiftEffect), "NoShiftEffect")]
namespace Talsafen.Droid.Effects
{
    public class NoShiftEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            // Relies on the container's layout: its first child must be a ViewGroup whose second
            // child is the BottomNavigationView. If either cast fails, nothing is changed.
            var viewGroup = Container.GetChildAt(0) as ViewGroup;
            if (viewGroup == null) { return; }
            var navigationView = viewGroup.GetChildAt(1) as BottomNavigationView;
            if (navigationView == null) { return; }
            navigationView.LabelVisibilityMode = LabelVisibilityMode.LabelVisibilityLabeled;
        }

        protected override void OnDetached()
        {
        }
    }
}
