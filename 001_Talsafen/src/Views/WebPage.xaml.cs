/*
 * Hosts a web view page whose view model gets an optional source string once the binding context
 * is set. Tap gestures on the back and forward labels step through the web view's history.
 * Telephone and mail links go to the system launcher instead of loading in the page. The hardware
 * back button is routed through the view model's back navigation.
 */
using System;
using Talsafen.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talsafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebPage : ContentPage
    {
        /// <summary>
        /// Only the string constructor sets this; with the parameterless one it stays null and the
        /// view model's source is left alone.
        /// </summary>
        string _source;
        
        public WebPage()
        {
            InitializeComponent();
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnBackButtonClicked;
            _lblBack.GestureRecognizers.Add(tapGestureRecognizer);
            TapGestureRecognizer tapGestureRecognizerForward = new TapGestureRecognizer();
            tapGestureRecognizerForward.Tapped += OnForwardButtonClicked;
            _lblForward.GestureRecognizers.Add(tapGestureRecognizerForward);
        }

        public WebPage(string source) : this()
        {
            _source = source;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A null or other binding context, or a blank source, leaves the view model's current
            // source unchanged.
            if (BindingContext is WebViewModel vm == false)
            {
                return;
            }
            else if (string.IsNullOrWhiteSpace(_source))
            {
                return;
            }

            vm.Source = _source;
        }

        void WebviewNavigating(object sender, WebNavigatingEventArgs e)
        {
            // A tel: or mailto: URL, matched without regard to case, is handed to the launcher and
            // its in-page load is cancelled; other URLs load normally.
            if(e.Url.StartsWith("tel:", StringComparison.OrdinalIgnoreCase))
            {
                Launcher.TryOpenAsync(e.Url);
                e.Cancel = true; 
            }

            if (e.Url.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase))
            {
                Launcher.TryOpenAsync(e.Url);
                e.Cancel = true; 
            }
        }
		
		protected override bool OnBackButtonPressed()
		{
			var viewmodel = (WebViewModel)BindingContext;
			try
			{
                // A false result means the view model did not handle the press, so default back
                // behaviour runs; true, or an exception, consumes it.
                var  result = viewmodel.BackButtonNavigation().Result;
                if (result == false)
                {
					return base.OnBackButtonPressed();
                }
			}
			catch (Exception)
			{

			}

			return true;
		}
        
        public async void OnBackButtonClicked(object sender, EventArgs e)
        {
            // Web history is used first; the view model's back navigation runs only when no page
            // is left.
            if (_webView.CanGoBack)
            {
                _webView.GoBack();
            }
            else
            {
                await ((WebViewModel)BindingContext).BackButtonNavigation();
            }
        }

        public void OnForwardButtonClicked(object sender, EventArgs e)
        {
            if (_webView.CanGoForward)
            {
                _webView.GoForward();
            }
        }
    }
}
