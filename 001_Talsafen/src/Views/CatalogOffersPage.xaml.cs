/*
 * Defines a content page whose layout is compiled at build time and loaded by its constructor,
 * with no further logic.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Talsafen.Controls;


namespace Talsafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CatalogOffersPage : ContentPage
    {
        public CatalogOffersPage()
        {
            InitializeComponent();
        }
    }
}
