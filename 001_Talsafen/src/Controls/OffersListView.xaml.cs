using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talsafen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OffersListView : ListView
    {
        /// <summary>
        /// RecycleElement reuses cells as rows scroll, so cell content must come only from the
        /// bound offer.
        /// </summary>
        public OffersListView() : base(ListViewCachingStrategy.RecycleElement)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only expanded offers are scrolled into view; collapsed selections leave the scroll
        /// position unchanged.
        /// </summary>
        void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Don't do anything if the selected item is null (when the list is being initialized)
            if (e.SelectedItem == null)
                return;

            // Scroll so the selected item is fully visible
            if ((e.SelectedItem as Offer).IsExpanded)
            {
                OfferList.ScrollTo(e.SelectedItem, ScrollToPosition.MakeVisible, true);
            }
        }
    }
}
