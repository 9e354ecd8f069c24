/*
 * Code-behind for a popup page whose layout comes from compiled XAML; the constructor only loads
 * that markup.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Converters.TypeConverters;
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talsafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WalletPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public WalletPopupPage()
        {
            // Builds the XAML-declared elements, so named controls exist only after this call.
            InitializeComponent();
        }
    }
}
