/*
 * Backs a wallet modal: its single command closes the modal and then asks the wallet service to
 * add the user's card, and showing the page reports a screen view to analytics.
 */
using System;
using Talsafen.Api;
using Talsafen.Services;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Talsafen.ViewModels
{
    public class WalletViewModel : ViewModelBase
    {
        private DelegateCommand _addCardCommand;
        public DelegateCommand AddCardCommand
        {
            get => _addCardCommand;
            set
            {
                // Skips the store and the change notification when the same command instance is
                // assigned again.
                if (Equals(_addCardCommand, value)) return;
                _addCardCommand = value;
                OnPropertyChanged();
            }
        }
        private IWalletService _walletService;

        public WalletViewModel(INavigationService navigationService,
                       IPageDialogService pageDialogService,
                       IDeviceService deviceService,
                       IAnalyticsService analyticsService,
                       IUserService userService,
                       IKickbackApi api,
                       IWalletService walletService,
                       IWalletApi walletApi)
                       : base(navigationService, pageDialogService, deviceService, analyticsService)
        {
            _walletService = walletService;
            AddCardCommand = new DelegateCommand(AddCardToWallet);
        }

        /// <summary>
        /// Navigates back before calling the wallet service, so the modal is already closed when
        /// the card is added; the command calls this method directly.
        /// </summary>
        public async void AddCardToWallet()
        {
            await NavigationService.GoBackAsync();
            await _walletService.AddCardToWallet();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            AnalyticsService.TrackScreen("Wallet Modal", "WalletPopupPage.xaml");
        }
    }
}
