/*
 * Adds the user's card to Google Wallet. It asks the wallet API to generate a pass from the card
 * number and a barcode value derived from it, then opens the Google Pay save link built from the
 * response body. A loading indicator covers the request, and any failure hides the indicator and
 * shows the exception message in an alert.
 */
using Acr.UserDialogs;
using Android.Content;
using Android.Net;
using Talsafen.Api;
using Talsafen.Helpers;
using Talsafen.Resx;
using Talsafen.Services;
using Plugin.CurrentActivity;
using Prism.Services;
using System;
using System.Threading.Tasks;

namespace Talsafen.Droid.Services
{
    public class WalletService : IWalletService
    {
        private IUserService _userService;
        private IPageDialogService _pageDialogService;
        private IWalletApi _walletApi;
        private IUserDialogs _userDialogs;

        public WalletService(IUserService userService, IPageDialogService pageDialogService, IWalletApi walletApi, IUserDialogs userDialogs)
        {
            _userService = userService;
            _pageDialogService = pageDialogService;
            _walletApi = walletApi;
            _userDialogs = userDialogs;
        }

        public async Task AddCardToWallet()
        {
            try
            {
                _userDialogs.ShowLoading();
                var response = await _walletApi.GenerateGooglePass(_userService.CardNumber, BarcodeUtils.To2UPC_A(_userService.CardNumber));
                // A non-success status code throws here and moves control to the catch block.
                response?.EnsureSuccessStatusCode();
                var content = await response?.Content?.ReadAsStringAsync();
                // An empty body counts as a failure, so the user sees an alert instead of a save
                // link with nothing in it.
                if (string.IsNullOrEmpty(content))
                {
                    throw new Exception("Something went wrong.");
                }
                _userDialogs.HideLoading();
                // The response body is used verbatim as the final path segment of the save URL.
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse($"https://pay.google.com/gp/v/save/{content}"));

                // NewTask is needed because the activity is started from the application context
                // rather than from an activity.
                intent.AddFlags(ActivityFlags.NewTask);
                CrossCurrentActivity.Current.AppContext.StartActivity(intent);
            }
            catch (Exception ex)
            {
                // The loading indicator is hidden on both paths; here it is hidden before the
                // alert is shown.
                _userDialogs.HideLoading();
                await _pageDialogService.DisplayAlertAsync(Strings.GlobalErrorTitle, ex.Message, Strings.GlobalCancelButton);
                Console.WriteLine(ex);
            }
        }
    }
}
