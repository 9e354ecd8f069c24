/*
 * A StackLayout control whose child views are declared in its build-time compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.UI.Views;

using Plugin.InputKit.Shared.Controls;

using Talsafen.Resx;

namespace Talsafen.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserInfoOptIns 
        : StackLayout
    {
        public UserInfoOptIns()
        {
            // Builds the XAML-declared children; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
