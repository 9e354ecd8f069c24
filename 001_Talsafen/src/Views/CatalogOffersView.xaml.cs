/*
 * Defines an embeddable content view, not a standalone page, whose build-time compiled layout is
 * loaded by its constructor with no added logic.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Talsafen.Controls;


namespace Talsafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CatalogOffersView : ContentView
    {
        public CatalogOffersView()
        {
            InitializeComponent();
        }
    }
}
