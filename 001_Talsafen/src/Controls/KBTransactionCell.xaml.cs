/*
 * A Xamarin.Forms list cell whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Talsafen.Controls;

namespace Talsafen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KBTransactionCell : ViewCell
    {
        public KBTransactionCell()
        {
            // Loads the XAML-defined content; the cell stays empty without this call.
            InitializeComponent();
        }
    }
}
