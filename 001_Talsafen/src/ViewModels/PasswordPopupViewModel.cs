/*
 * Re-confirms the member's PIN in a popup. SubmitCommand checks Password through the user service;
 * on a match it goes back passing the PIN under "pass" for the calling page to read. On a mismatch
 * it shows an alert and the popup stays open. Cancel goes back with no parameters, so the caller
 * finds no "pass" key.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Talsafen.Resx;
using Talsafen.Services;

namespace Talsafen.ViewModels
{
    /// <summary>
    /// Asks for the member's PIN again; a right PIN goes back with it under "pass".
    /// </summary>
    public class PasswordPopupViewModel : ViewModelBase
    {
        readonly IUserService _userService;

        public PasswordPopupViewModel(INavigationService navigationService,
                                      IPageDialogService pageDialogService,
                                      IDeviceService deviceService,
                                      IAnalyticsService analyticsService,
                                      IUserService userService)
            : base(navigationService, pageDialogService, deviceService, analyticsService)
        {
            _userService = userService;

            SubmitCommand = new DelegateCommand(async () =>
            {
                // Password goes to the check exactly as typed, null included, with no trimming.
                if (_userService.CheckSecureStoragePassword(Password))
                    await NavigationService.GoBackAsync(new NavigationParameters { { "pass", Password } });
                else
                    await PageDialogService.DisplayAlertAsync(Strings.GlobalErrorTitle, Strings.PasswordPopupWrongPin, Strings.GlobalOkButton);
            });
            CancelCommand = new DelegateCommand(async () => await NavigationService.GoBackAsync());
        }

        public DelegateCommand SubmitCommand { get; }
        public DelegateCommand CancelCommand { get; }

        string _password;
        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }
    }
}
