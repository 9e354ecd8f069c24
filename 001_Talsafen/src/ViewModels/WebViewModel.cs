/*
 * Drives a web page from navigation parameters: a "title" sets the page title and the analytics
 * screen name, and a "source" string goes through Source. Source fills placeholders with user
 * details and the platform, then builds either a URL source or an inline HTML source and exposes
 * it through WebSource. For one program and one configured URL, user cookies are also added to
 * Cookies. Accept and Cancel both navigate back, and only Accept passes a "terms_accepted" flag.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Talsafen.Resx;
using Talsafen.Services;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;
using Xamarin.Forms;

namespace Talsafen.ViewModels
{
    public class WebViewModel : ViewModelBase
    {
        public event Action<IDialogParameters> RequestClose;

        private IBaseUrlService _baseUrlService;
        private IUserService _userService;
        /// <summary>
        /// Chooses which of HtmlSource and UrlSource WebSource returns; only the Source setter sets
        /// it.
        /// </summary>
        private bool _useHtml;

        public string Source
        {
            get => _source;
            set
            {
                // The comparison is against the stored, already substituted value, so assigning
                // the same raw template again still runs the substitution.
                if (String.Equals(_source, value, StringComparison.Ordinal))
                    return;

                value = value.Replace("PROGRAM", Settings.ProgramName)
                             .Replace("CARD_NUMBER", _userService.CardNumber)
                             .Replace("%UC", _userService.CardNumber)
                             .Replace("%TK", _userService.HashedUserToken)
                             .Replace("%PO", _userService.Phone)
                             .Replace("%MO", _userService.Mobile);

                // On platforms other than Android and iOS the "PLATFORM" token is left as it is.
                if (Device.RuntimePlatform == "Android")
                {
                    value = value.Replace("PLATFORM", "android");
                }
                else if (Device.RuntimePlatform == "iOS")
                {
                    value = value.Replace("PLATFORM", "apple");
                }

                SetProperty(ref _source, value);

                // Check if the destination URL is the same as our destination URL
                // and then add cookies to the webview control
                if (Settings.ProgramName == "extramile" && value == Settings.CustomDestination1Url)
                {
                    AddExtrasCookies();
                }

                // Text starting with "http", which includes "https", is loaded as a URL; anything
                // else is treated as HTML markup.
                if (_source.StartsWith("http"))
                {
                    UrlSource = new UrlWebViewSource
                    {
                        Url = _source
                    };
                    _useHtml = false;
                }
                else
                {
                    HtmlSource = new HtmlWebViewSource
                    {
                        Html = _source
                    };
                    _useHtml = true;
                }

                // Raised again because the UrlSource and HtmlSource setters announce WebSource
                // before _useHtml is updated, so bindings could read the old choice.
                RaisePropertyChanged(nameof(WebSource));
            }
        }

        private string _source;

        private UrlWebViewSource _urlSource;

        public UrlWebViewSource UrlSource
        {
            get => _urlSource;
            set
            {
                if (Equals(_urlSource, value)) return;
                _urlSource = value;
                OnPropertyChanged(nameof(WebSource));
                OnPropertyChanged();
            }
        }

        private HtmlWebViewSource _htmlSource;

        public HtmlWebViewSource HtmlSource
        {
            get => _htmlSource;
            set
            {
                if (Equals(_htmlSource, value)) return;
                _htmlSource = value;
                OnPropertyChanged(nameof(WebSource));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Returns whichever source the last Source assignment built; the other one keeps its
        /// earlier value.
        /// </summary>
        public WebViewSource WebSource
        {
            get
            {
                if (_useHtml)
                    return HtmlSource;
                else
                    return UrlSource;
            }
        }

        private CookieContainer _cookies = new CookieContainer();
        public CookieContainer Cookies
        {
            get => _cookies;
            set
            {
                if (Equals(_cookies, value)) return;
                _cookies = value;
                OnPropertyChanged();
            }
        }

        private DelegateCommand _acceptCommand;
        public DelegateCommand AcceptCommand
        {
            get => _acceptCommand;
            set
            {
                if (Equals(_acceptCommand, value)) return;
                _acceptCommand = value;
                OnPropertyChanged();
            }
        }
        private DelegateCommand _cancelCommand;
        public DelegateCommand CancelCommand
        {
            get => _cancelCommand;
            set
            {
                if (Equals(_cancelCommand, value)) return;
                _cancelCommand = value;
                OnPropertyChanged();
            }
        }

        public WebViewModel(INavigationService navigationService,
                       IPageDialogService pageDialogService,
                       IDeviceService deviceService,
                       IAnalyticsService analyticsService,
                       IBaseUrlService baseUrlService,
                       IUserService userService)
            : base(navigationService, pageDialogService, deviceService, analyticsService)
        {
            _baseUrlService = baseUrlService;
            _userService = userService;
            AcceptCommand = new DelegateCommand(Accept);
            CancelCommand = new DelegateCommand(Cancel);
        }

        private void AddExtrasCookies()
        {
            // Throws UriFormatException if Source is not an absolute URI; the cookies are scoped
            // to its host and the root path.
            Uri uri = new Uri(Source);
            string host = uri.Host;

            Cookies.Add(uri, new Cookie("cardnumber", _userService.CardNumber, "/", host));
            Cookies.Add(uri, new Cookie("lastname", _userService.LastName, "/", host));
            // The PIN goes only over HTTPS and is kept from the page's scripts.
            Cookies.Add(uri, new Cookie("pin", _userService.Password, "/", host) { Secure = true, HttpOnly = true });
            Cookies.Add(uri, new Cookie("loggedin", "true", "/", host));
        }

        public async void Accept()
        {
            NavigationParameters parameters = new NavigationParameters();
            // The previous page can read "terms_accepted" from its navigation parameters; Cancel
            // navigates back without it.
            parameters.Add("terms_accepted", true);

            await NavigationService.GoBackAsync(parameters);
        }

        public async void Cancel()
        {
            await NavigationService.GoBackAsync();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.TryGetValue("title", out string title))
            {
                this.Title = title;
            }

            // Uses the Title from before this navigation when no "title" parameter is given.
            AnalyticsService.TrackScreen("Web Page - " + Title, "WebPage.xaml");

            // Without a "source" parameter the page keeps any Source it already had.
            if (!parameters.TryGetValue("source", out string source))
            {
                return;
            }


            this.Source = source;
        }

        public async Task<bool> BackButtonNavigation()
        {
            // Reports only whether the navigation to the dashboard succeeded.
            return (await this.NavigationService.NavigateAsync("//main/navigation/dashboard")).Success;
        }
    }
}
