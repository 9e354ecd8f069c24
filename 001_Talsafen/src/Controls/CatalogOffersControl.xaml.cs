/*
 * A CollectionView subclass whose setup comes from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talsafen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CatalogOffersControl : CollectionView
    {
        public CatalogOffersControl()
        {
            // Applies the settings declared in the XAML to this view.
            InitializeComponent();
        }
    }
}
