/*
 * A popup page that loads its XAML layout and puts keyboard focus on the password entry each time
 * it appears.
 */
using Talsafen.Controls;
using Talsafen.Helpers;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talsafen.Views
{
    public partial class PasswordPopupPage : PopupPage
    {
        public PasswordPopupPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, so the entry is focused again whenever the popup is
            // shown.
            PasswordEntry.Focus();
        }
    }
}
