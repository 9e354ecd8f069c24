/*
 * Code-behind for a popup page; its constructor only builds the page from its XAML markup.
 */
using Rg.Plugins.Popup.Pages;

namespace Talsafen.Views
{
    public partial class InfoPopupPage : PopupPage
    {
        public InfoPopupPage()
        {
            InitializeComponent();
        }
    }
}
