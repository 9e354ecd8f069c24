/*
 * Runs the scanner tab. The view binds Result, IsScanning, IsAnalyzing and FlashlightActive, and
 * ScanResultCommand handles the latest Result on the main thread. An absolute http or https link
 * opens in the web page with the text as "source"; any other text appears in an alert. Analysis
 * pauses while a result is handled and resumes only if scanning is still on. Activation and
 * navigation to the page turn scanning and analysis on; leaving the tab turns both off, along with
 * the flashlight.
 */
using System;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Talsafen.Helpers;
using Talsafen.Resx;
using Talsafen.Services;
using ZXing;

namespace Talsafen.ViewModels
{
    /// <summary>
    /// The scanner tab: a scanned link opens in the web page, any other code is shown.
    /// </summary>
    public class QRCodeScannerViewModel : ViewModelBase
    {
        public QRCodeScannerViewModel(INavigationService navigationService,
                                      IPageDialogService pageDialogService,
                                      IDeviceService deviceService,
                                      IAnalyticsService analyticsService)
            : base(navigationService, pageDialogService, deviceService, analyticsService)
        {
            Title = Strings.QRCodeScannerPageTitle;
            // Handling is sent to the main thread because it navigates and shows dialogs.
            ScanResultCommand = new DelegateCommand(() => DeviceService.BeginInvokeOnMainThread(async () => await HandleResult()));
            // Flips the bound flag; the view's scanner reads it to switch the torch.
            ToggleFlashCommand = new DelegateCommand(() => FlashlightActive = !FlashlightActive);
        }

        public DelegateCommand ScanResultCommand { get; }
        public DelegateCommand ToggleFlashCommand { get; }

        Result _result;
        public Result Result
        {
            get => _result;
            set => SetProperty(ref _result, value);
        }

        bool _isScanning;
        public bool IsScanning
        {
            get => _isScanning;
            set => SetProperty(ref _isScanning, value);
        }

        bool _isAnalyzing;
        public bool IsAnalyzing
        {
            get => _isAnalyzing;
            set => SetProperty(ref _isAnalyzing, value);
        }

        bool _flashlightActive;
        public bool FlashlightActive
        {
            get => _flashlightActive;
            set => SetProperty(ref _flashlightActive, value);
        }

        async Task HandleResult()
        {
            var text = Result?.Text;
            // A missing or blank result is ignored, and analysis stays on.
            if (string.IsNullOrWhiteSpace(text))
                return;

            // One code at a time: analysing resumes once the result has been dealt with.
            IsAnalyzing = false;
            // Only absolute http or https links open the web page; an ftp link, a relative path or
            // plain text goes to the alert.
            if (Uri.TryCreate(text, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                await NavigationService.NavigateAsync(NavigationId.WEB, new NavigationParameters { { "source", text }, { "title", Strings.QRCodeScannerPageTitle } });
            else
                await PageDialogService.DisplayAlertAsync(Strings.QRCodeScannerPageTitle, text, Strings.GlobalOkButton);
            // If the tab was left meanwhile, IsScanning is false and analysis stays off.
            IsAnalyzing = IsScanning;
        }

        internal override void OnIsActive()
        {
            base.OnIsActive();
            IsScanning = IsAnalyzing = true;
        }

        protected override void OnIsNotActive()
        {
            base.OnIsNotActive();
            // Leaving the tab also switches the flashlight off, so it is not left on in the
            // background.
            IsScanning = IsAnalyzing = FlashlightActive = false;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Returning to the page restarts scanning and analysis, as activation does.
            IsScanning = IsAnalyzing = true;
        }
    }
}
