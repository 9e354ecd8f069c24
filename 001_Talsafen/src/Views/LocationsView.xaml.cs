/*
 * Moves the map to each region that a LocationsViewModel sends with an "Update Map" message, and
 * keeps a newly selected list item scrolled into view.
 */
using Talsafen.Controls;
using Talsafen.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace Talsafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationsView : ContentView
    {
        public LocationsView()
        {
            InitializeComponent();

            MessagingCenter.Subscribe<LocationsViewModel, MapSpan>(
                this,
                "Update Map",
                (vm, span) =>
                {
                    // The message may be sent from a background thread, so the map move runs on
                    // the UI thread.
                    Device.BeginInvokeOnMainThread(() => UpdateLocation(span));
                }
            );
        }

        public void UpdateLocation(MapSpan mapSpan)
        {
            map.MoveToRegion(mapSpan);
        }

		public void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
			if (!(sender is ListView listView))
				return;

			// MakeVisible scrolls, with animation, only as far as needed to show the item.
			listView.ScrollTo(e.SelectedItem, ScrollToPosition.MakeVisible, true);
        }
	}
}
