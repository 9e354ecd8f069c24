/*
 * Replaces the renderer for every Xamarin.Forms WebView with one that enables JavaScript and DOM
 * and database storage, and installs a client that handles tel: and mailto: links natively. The
 * client refreshes the element's back/forward state after each page load, error and navigation.
 * Other links raise the element's Navigating event, and the load is blocked when a handler cancels
 * it.
 */
using Android.Content;
using Android.Webkit;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Activity = Android.App.Activity;
using WebView = Xamarin.Forms.WebView;
using Talsafen.Droid.CustomRenderers;

[assembly: ExportRenderer(typeof(WebView), typeof(CustomWebViewRenderer))]
namespace Talsafen.Droid.CustomRenderers
{
    public class CustomWebViewRenderer : WebViewRenderer
    {
        static Context _context;
        public CustomWebViewRenderer(Context context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// The settings are applied only when a new element is attached, not when an element is
        /// detached.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                var customWebViewClient = new CustomWebViewClient(this);
                Control.SetWebViewClient(customWebViewClient);
                // With multiple windows off, pages cannot ask the WebView to open a separate
                // window.
                Control.Settings.SetSupportMultipleWindows(false);
                Control.Settings.DomStorageEnabled = true;
                Control.Settings.JavaScriptEnabled = true;
                Control.Settings.DatabaseEnabled = true;
            }
        }

        /// <summary>
        /// Reports native page events back to the owning renderer, so the Forms WebView's CanGoBack
        /// and CanGoForward stay in step with the native history.
        /// </summary>
        public class CustomWebViewClient : WebViewClient
        {
            Activity _activity;
            CustomWebViewRenderer _customWebViewRenderer;
            public CustomWebViewClient() : base() { }

            public CustomWebViewClient(Activity activity) : base()
            {
                _activity = activity;
            }

            public CustomWebViewClient(CustomWebViewRenderer customWebViewRenderer) : base()
            {
                _customWebViewRenderer = customWebViewRenderer;
            }

            /// <summary>
            /// If the renderer no longer has an element, the method returns without calling the
            /// base implementation.
            /// </summary>
            public override void OnPageFinished(global::Android.Webkit.WebView view, string url)
            {
                var element = _customWebViewRenderer.Element;

                if (element == null)
                {
                    return;
                }

                _customWebViewRenderer.UpdateCanGoBackForward();

                base.OnPageFinished(view, url);
            }

            /// <summary>
            /// A failed load still ends the navigation, so the back/forward state is refreshed here
            /// as well.
            /// </summary>
            public override void OnReceivedError(global::Android.Webkit.WebView view, IWebResourceRequest request, WebResourceError error)
            {
                _customWebViewRenderer.UpdateCanGoBackForward();

                base.OnReceivedError(view, request, error);
            }

            /// <summary>
            /// HTTP error responses refresh the back/forward state in the same way.
            /// </summary>
            public override void OnReceivedHttpError(global::Android.Webkit.WebView view, IWebResourceRequest request, WebResourceResponse errorResponse)
            {
                _customWebViewRenderer.UpdateCanGoBackForward();

                base.OnReceivedHttpError(view, request, errorResponse);
            }

            /// <summary>
            /// Returning true stops the WebView from loading the URL itself. With no element
            /// attached, every load is blocked. A tel: link opens the dialer, a mailto: link opens
            /// a chooser, and any other URL goes through the element's Navigating event.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(global::Android.Webkit.WebView view, IWebResourceRequest request)
            {
                var element = _customWebViewRenderer.Element;

                if (element == null)
                {
                    return true;
                }

                var url = request.Url.ToString();

                if (url.StartsWith("tel:"))
                {
                    // Replace removes every "tel:" occurrence, so "tel:123" passes "123" to the
                    // dialer.
                    var number = url.Replace("tel:", "");
                    PhoneDialer.Open(number);
                    return true;
                }
                else if (url.StartsWith("mailto:"))
                {
                    // The address without its prefix goes into ExtraEmail, and the full mailto URL
                    // is also set as the intent's data.
                    var email = url.Replace("mailto:", "");
                    var mailIntent = new Intent(Intent.ActionSendto);

                    mailIntent.SetType("message/rfc822");
                    mailIntent.SetData(global::Android.Net.Uri.Parse(url));
                    mailIntent.PutExtra(Intent.ExtraEmail, new[] { email });
                    mailIntent.PutExtra(Intent.ExtraSubject, "");
                    mailIntent.PutExtra(Intent.ExtraText, "");

                    // If the chooser cannot be started, the exception is ignored. The link still
                    // counts as handled, because true is returned.
                    try
                    {
                        view.Context.StartActivity(Intent.CreateChooser(mailIntent, "Send Email:"));
                    }
                    catch (Exception)
                    {
                    }
                    return true;
                }

                var webSource = new UrlWebViewSource { Url = url };
                var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, webSource, url);

                element.SendNavigating(args);
                _customWebViewRenderer.UpdateCanGoBackForward();

                // Cancel is read after SendNavigating returns, so only a handler that sets it
                // synchronously can block the load.
                return args.Cancel;
            }
        }
    }
}
