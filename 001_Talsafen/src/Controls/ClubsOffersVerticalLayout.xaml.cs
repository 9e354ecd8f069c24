/*
 * Vertical StackLayout control whose content is defined in its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talsafen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClubsOffersVerticalLayout : StackLayout
    {
        public ClubsOffersVerticalLayout()
        {
            // Loads the XAML markup, so named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
