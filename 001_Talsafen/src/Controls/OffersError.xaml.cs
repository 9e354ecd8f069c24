/*
 * StackLayout control whose constructor builds its content from the paired XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talsafen.Controls
{
    public partial class OffersError : StackLayout
    {
        public OffersError()
        {
            InitializeComponent();
        }
    }
}
