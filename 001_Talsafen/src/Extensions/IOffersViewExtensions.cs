/*
 * Scroll handler that marks offers as shown once their views come within the scrolled-past region.
 * It schedules background tracking when new ones were marked. ShownN and ShownY on the view carry
 * progress between calls, so each view is examined once.
 */
using Talsafen.Services;
using Talsafen.Views;
using Xamarin.Forms;

namespace Talsafen.Extensions
{
    public static class IOffersViewExtensions
    {
        public static void Offers_Scrolled(this IOffersView offersView, object sender, ScrolledEventArgs e)
        {
            // Only scrolling past the furthest offset handled so far does any work; ShownY is
            // updated on that path alone.
            if (offersView.ShownY >= e.ScrollY)
                return;

            int n = offersView.ShownN;
            while (n< offersView.FlexView.Children.Count)
            {
                View view = offersView.FlexView.Children[n];
                // A view counts once the scroll position, less ScrollY_Offset, reaches its top
                // edge.
                if (e.ScrollY - offersView.ScrollY_Offset < view.Bounds.Y)
                    break;
                var offer = view.BindingContext as IOffer;
                offer.TrackingStatus |= OffersService.TrackingFlag.Shown;

                // After marking one view, the next one is marked too without its own position
                // check, and n advances past both.
                if (n++ < offersView.FlexView.Children.Count - 1)
                {

                    view = offersView.FlexView.Children[n++];
                    offer = view.BindingContext as IOffer;
                    offer.TrackingStatus |= OffersService.TrackingFlag.Shown;
                }
            }

            // Tracking is scheduled only when the count of shown views grew during this call.
            if (offersView.ShownN < n)
            {
                offersView.ShownN = n;
                offersView.OffersService.ScheduleTrackOffersOnBackGround(2000);
            }

            offersView.ShownY = e.ScrollY;
        }
    }
}
