/*
 * A view model with no state or commands of its own; its constructor only hands the navigation,
 * dialog, device and analytics services to ViewModelBase.
 */
using Talsafen.Services;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Talsafen.ViewModels
{
    public class PaymentViewModel : ViewModelBase
    {

        public PaymentViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IDeviceService deviceService, IAnalyticsService analyticsService)
            : base(navigationService, pageDialogService, deviceService, analyticsService)
        {
        }   
  
    }
}
