/*
 * Grid-based tab item whose layout comes from its paired, build-compiled XAML.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Talsafen.Views;

namespace Talsafen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KBTabViewItem : Grid
    {
        public KBTabViewItem()
        {
            // Loads the XAML-declared children; without it the grid stays empty.
            InitializeComponent();
        }
    }
}
