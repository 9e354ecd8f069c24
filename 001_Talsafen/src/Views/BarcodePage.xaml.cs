/*
 * Defines a popup page from the Rg.Plugins.Popup library whose constructor only loads its declared
 * layout and adds no logic of its own.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Talsafen.Helpers;
using Talsafen.Services;


namespace Talsafen.Views
{
    public partial class BarcodePage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public BarcodePage()
        {
            InitializeComponent();
        }
    }
}
