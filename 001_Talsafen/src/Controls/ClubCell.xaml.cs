/*
 * Draws a club's punch card: each time the binding context changes, the dots in PunchStack are
 * rebuilt, one per punch needed, with earned punches in the navigation bar color.
 */
using Talsafen.Extensions;
using Talsafen.Models;
using Talsafen.Resx;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talsafen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClubCell : ContentView
    {
        public ClubCell()
        {
            InitializeComponent();

        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Club club = BindingContext as Club;
            // Any non-Club context returns early and leaves the previous dots in place.
            if (club == null)
            {
                return;
            }
            // Clearing first keeps dots from piling up when the view is rebound.
            PunchStack.Children.Clear();
            for (int i = 0; i < club.NumberToGet; i++)
            {
                // With NumberToGet 5 and CurrentPunches 2, dots 0 and 1 are colored and dots 2 to
                // 4 are gray.
                BoxView bv = new BoxView
                {
                    WidthRequest = 10,
                    HeightRequest = 10,
                    CornerRadius = 5,
                    BackgroundColor = (i < club.CurrentPunches) ? Colors.NavigationbarBackgroundColor.ToColor() : Color.LightGray, 
                };
                PunchStack.Children.Add(bv);
            }
        }
    }
}
