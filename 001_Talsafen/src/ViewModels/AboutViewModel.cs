/*
 * View model with no behaviour of its own; its constructor only hands the navigation, dialog,
 * device and analytics services to ViewModelBase.
 */
using Acr.UserDialogs;
using Talsafen.Api;
using Talsafen.Services;
using Prism.Navigation;
using Prism.Services;

namespace Talsafen.ViewModels
{
    public class AboutViewModel : ViewModelBase
    {
        public AboutViewModel(INavigationService navigationService,IPageDialogService pageDialogService,IDeviceService deviceService,IAnalyticsService analyticsService)
            : base(navigationService, pageDialogService, deviceService, analyticsService)
        {
            }
    }
}
