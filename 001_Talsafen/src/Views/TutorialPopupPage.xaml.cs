/*
 * Code-behind for a XAML page whose markup is compiled at build time.
 */
using Talsafen.ViewModels;
using Xamarin.Forms.Xaml;

namespace Talsafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TutorialPopupPage
    {
        /// <summary>
        /// InitializeComponent creates the controls declared in the page's XAML.
        /// </summary>
        public TutorialPopupPage() => InitializeComponent();
    }
}
