/*
 * Code-behind for a Xamarin.Forms content page whose layout and content come from its compiled
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talsafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {

        /// <summary>Default constructor</summary>
        public ProfilePage()
        {
            // Builds the page from its XAML; the XAML's named elements stay null until this call
            // returns.
            InitializeComponent();
        }
    }
}
