/*
 * Shows a promo code popup whose entry is filled from the code held by the deep link service, or
 * focused empty when there is none; the held code is cleared when the popup closes.
 */
using Talsafen.Services;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace Talsafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PromoCodePopupPage : PopupPage
    {
        IDeepLinkService _deepLinkService;
        public PromoCodePopupPage(IDeepLinkService deepLinkService)
		{
			InitializeComponent();
            _deepLinkService = deepLinkService;
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (_deepLinkService.PromoCode != null)
            {
                PromoCodeEntry.Text = _deepLinkService.PromoCode;
            }
            else
            {
                // With no code to pre-fill, focusing the entry lets the user type one straight
                // away.
                PromoCodeEntry.Focus();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Clearing here means a later appearance pre-fills only if a new code has been set.
            _deepLinkService.PromoCode = null;
        }
    }
}
