/*
 * Sends tel: and mailto: links from the embedded web view to the device launcher instead of
 * loading them, and steps the back and forward buttons through the web view's history. When no
 * back history remains, the back button hands navigation to the bound view model.
 */
#pragma warning disable CS1591  // Ignore missing documentation warnings for this file

using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Talsafen.ViewModels;
using Xamarin.Essentials;

namespace Talsafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KBWebView : ContentView
    {
        public KBWebView ()
		{
			InitializeComponent ();
		}

        void WebViewNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url.StartsWith("tel:", StringComparison.OrdinalIgnoreCase))
            {
                Launcher.TryOpenAsync(e.Url);
                // Cancelling keeps the web view from trying to load the scheme itself.
                e.Cancel = true;
            }

            if (e.Url.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase))
            {
                Launcher.TryOpenAsync(e.Url);
                e.Cancel = true;
            }
        }

        public async void OnBackButtonClicked(object sender, EventArgs e)
        {
            if (webView.CanGoBack)
            {
                webView.GoBack();
            }
            else
            {
                // The BindingContext must be a WebViewModel, or the cast throws.
                await ((WebViewModel)this.BindingContext).BackButtonNavigation();
            }
        }

        public void OnForwardButtonClicked(object sender, EventArgs e)
        {
            if (webView.CanGoForward)
            {
                webView.GoForward();
            }
        }
    }
}
