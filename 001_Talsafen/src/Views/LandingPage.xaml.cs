/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talsafen.Views
{
    public partial class LandingPage : ContentPage
    {
        public LandingPage()
        {
            // Loads the XAML-defined content; the page is empty without this call.
            InitializeComponent();
        }
    }
}
