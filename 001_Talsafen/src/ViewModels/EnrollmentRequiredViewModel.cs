/*
 * Offers enroll, log in and dismiss actions on a page for a user who is not logged in. When the
 * user service already reports a login on arrival, the page navigates back by itself.
 */
using Talsafen.Extensions;
using Talsafen.Resx;
using Talsafen.Services;
using Talsafen.Views;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;

using Xamarin.Forms;


namespace Talsafen.ViewModels
{
    public class EnrollmentRequiredViewModel : ViewModelBase
    {
        IUserService _userService;

        DelegateCommand _backgroundClickedCommand;
        public DelegateCommand BackgroundClickedCommand
        {
            get { return _backgroundClickedCommand; }
            set { SetProperty(ref _backgroundClickedCommand, value); }
        }

        DelegateCommand _enrollCommand;
        public DelegateCommand EnrollCommand
        {
            get { return _enrollCommand; }
            set { SetProperty(ref _enrollCommand, value); }
        }

        DelegateCommand _loginCommand;
        public DelegateCommand LoginCommand
        {
            get { return _loginCommand; }
            set { SetProperty(ref _loginCommand, value); }
        }

        public EnrollmentRequiredViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IDeviceService deviceService, IAnalyticsService analyticsService, IUserService userService) : base(navigationService, pageDialogService, deviceService, analyticsService)
        {
            _userService = userService;

            // Each command wraps an async method in a lambda, because DelegateCommand takes a
            // plain Action.
            BackgroundClickedCommand = new DelegateCommand(async () => await BackgroundClicked());
            LoginCommand = new DelegateCommand(async () => await Login());
            EnrollCommand = new DelegateCommand(async () => await Enroll());
        }

        public async Task BackgroundClicked()
        {
            // Walks from the main page to the page now on top.
            var page = PageUtilities.GetCurrentPage(Application.Current.MainPage);
            // Over HomePage, dismissing just goes back. Anywhere else, the leading "/" makes Prism
            // navigate absolutely, replacing the stack with main/navigation/dashboard.
            if(page is HomePage) {
                await NavigationService.GoBackAsync();
            }
            else
            {
                await NavigationService.NavigateAsync("/main/navigation/dashboard");
            }
        }

        public async Task Enroll()
        {
            // Stops when WarnIfNoInternet returns true.
            if (await WarnIfNoInternet()){ return;}
            // The setting picks the light popup, passed the localized enroll button text under
            // "destination", or the full enrollment page.
            if (Settings.UseLightEnrollment.ToBoolean())
            {
                var parameters = new NavigationParameters();
                parameters.Add("destination", Strings.EnrollSubmitButton);
                await NavigationService.NavigateAsync("lightPopup", parameters);
            }
            else
            {
                await NavigationService.NavigateAsync("enrollment");
            }
        }

        public async Task Login()
        {
            if (await WarnIfNoInternet()){ return;}
            // Same choice as Enroll, but with the login button text and the "login" page.
            if (Settings.UseLightEnrollment.ToBoolean())
            {
                var parameters = new NavigationParameters();
                parameters.Add("destination", Strings.LoginLoginButton);
                await NavigationService.NavigateAsync("lightPopup", parameters);
            }
            else
            {
                 await NavigationService.NavigateAsync("login");
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Goes back modally and animated, passing the stored password under "pass". The call
            // is not awaited, so OnNavigatedTo returns before the navigation finishes.
            if (_userService.IsLoggedIn)
            {
                var navParams = new NavigationParameters();
                navParams.Add("pass", _userService.Password);
                NavigationService.GoBackAsync(navParams, true, true);
            }   
        }
    }
}
