using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talsafen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OffersHeader : StackLayout
    {
        public OffersHeader()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs when a child control loses focus, so the offers refresh after editing rather than
        /// on every change.
        /// </summary>
        async void Handle_Unfocused(object sender, FocusEventArgs eventArgs)
        {
            // The BindingContext must be an OffersViewModel; a null or other context makes this
            // line throw.
            await (BindingContext as ViewModels.OffersViewModel).UpdateOffers();
        }
    }
}
