/*
 * Hosts a master-detail page built from compiled XAML, and turns a finished pinch gesture into a
 * request to the bound MainViewModel to pop up its dev mode.
 */
using Talsafen.Controls;
using Talsafen.Effects;
using Talsafen.ViewModels;
using Plugin.Geolocator.Abstractions;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talsafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(false)]
    public partial class MainPage : MasterDetailPage
    {
        public MainPage()
        {
            this.InitializeComponent();
        }

        private void PinchGestureRecognizer_PinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            // Acts only once the pinch ends, not on each update. If the binding context is not a
            // MainViewModel, nothing happens.
            if(e.Status == GestureStatus.Completed)
            {
                (BindingContext as MainViewModel)?.PopUpDevMode();
            }
        }
    }
}
