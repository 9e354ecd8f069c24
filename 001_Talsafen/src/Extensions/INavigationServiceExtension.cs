/*
 * Navigation shortcuts for showing the "popup" page with a PopUpArgs parameter and for returning
 * to the dashboard. GoHome reuses a dashboard that is already visible by resetting its
 * SelectedIndex. Otherwise it navigates to an absolute dashboard path, which replaces the current
 * navigation stack.
 */
using Talsafen.Models;
using Talsafen.ViewModels;
using Prism.Common;
using Prism.Navigation;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Talsafen.Extensions
{
    static class INavigationServiceExtension
    {
        /// <summary>
        /// The NavigateAsync task is not awaited, so this returns before the popup appears, and
        /// navigation errors are not seen here.
        /// </summary>
        public static void ShowPopup(this INavigationService iNav, PopUpArgs  popUpArgs)
        {
            var navParam = new NavigationParameters();
            navParam.Add("popup", popUpArgs);
            iNav.NavigateAsync("popup", navParam);

        }

        /// <summary>
        /// Every argument has a default, so callers name only the parts they need. The values are
        /// packed into a PopUpArgs and shown through the overload above.
        /// </summary>
        public static void ShowPopup(this INavigationService iNav, string title = null,
                                 string message = null,
                                 string submitText = null, System.Action<object> submitAction = null,
                                 string cancelText = null, System.Action<object> cancelAction = null,
                                 List<CheckedData> radioButtons = null, System.Action<CheckedData> checkedAction = null,
                                 ObservableCollection<EnrollmentField> inputFields = null,
                                 TextAlignment textAlignment = TextAlignment.Center,
                                 string bottomLinkText = null, System.Action<object> bottomLinkAction = null,
                                System.Action<object> backgroundClickedAction = null)
        {
            PopUpArgs popUpArgs = new PopUpArgs(title, message, submitText, submitAction,
                                         cancelText, cancelAction,
                                         radioButtons, checkedAction,
                                         inputFields,
                                         bottomLinkText, bottomLinkAction,
                                        backgroundClickedAction);
            ShowPopup(iNav, popUpArgs);

        }

        public static void GoHome(this INavigationService iNav)
        {
            // When the main page is not a MasterDetailPage, there is no detail to inspect, so
            // navigation is reset straight to the dashboard path.
            MasterDetailPage mainpage = Application.Current.MainPage as MasterDetailPage;
            if ( mainpage == null )
            {
                iNav.NavigateAsync("/main/navigation/dashboard");
                return;
            }

            // The visible view model is read from the current page of the detail NavigationPage,
            // or from the detail itself when it is some other page.
            ViewModelBase vm = null;
            NavigationPage navPage = mainpage.Detail as NavigationPage;
            if( navPage != null )
            {
                vm = navPage?.CurrentPage?.BindingContext as ViewModelBase;
            }
            else
            { //  future proofing  in case detail no longer NavigationPage
                vm = mainpage.Detail?.BindingContext as ViewModelBase;
            }

            // When the dashboard is already showing, setting SelectedIndex to 0 keeps the existing
            // page and its state instead of rebuilding the stack. Any other view model, or none,
            // triggers the absolute navigation.
            DashboardViewModel dashvm = vm as DashboardViewModel;
            if ( dashvm != null )
            {
                dashvm.SelectedIndex = 0;
            }else
            {
                iNav.NavigateAsync("/main/navigation/dashboard");
            }
        }
    }
}
