/*
 * Draws a club's punch progress as a row of dots, rebuilt each time the bound ClubDetailsViewModel
 * reports a new Club. Once the binding context is that view model, the page listens to its
 * property changes and refills PunchStack.
 */
using System.ComponentModel;
using Talsafen.Extensions;
using Talsafen.ViewModels;
using Xamarin.Forms;

namespace Talsafen.Views
{
    public partial class ClubDetailsPage : ContentPage
    {
        public ClubDetailsPage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (!(BindingContext is ClubDetailsViewModel viewModel))
            {
                return;
            }
            viewModel.PropertyChanged += ViewModelPropertyChanged;
        }

        void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to other properties, or a null Club, leave the current dots untouched.
            if (!(BindingContext is ClubDetailsViewModel viewModel) || e.PropertyName != nameof(viewModel.Club) || viewModel.Club == null)
            {
                return;
            }
            // Clearing first keeps repeated Club changes from appending extra dots.
            PunchStack.Children.Clear();
            // With NumberToGet 10 and CurrentPunches 3, dots 0 to 2 take the navigation bar color
            // and the other seven stay light gray.
            for (int i = 0; i < viewModel.Club.NumberToGet; i++)
            {
                // A corner radius of half the 12 size makes each box a circle.
                BoxView box = new BoxView
                {
                    WidthRequest = 12,
                    HeightRequest = 12,
                    CornerRadius = 6,
                    BackgroundColor = i < viewModel.Club.CurrentPunches ? Resx.Colors.NavigationbarBackgroundColor.ToColor() : Color.LightGray
                };
                PunchStack.Children.Add(box);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
