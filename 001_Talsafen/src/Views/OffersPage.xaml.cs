/*
 * Code-behind for a Xamarin.Forms page whose content is defined entirely in its paired XAML.
 */
namespace Talsafen.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OffersPage : ContentPage
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public OffersPage()
        {
            // Builds the content declared in the XAML, which the attribute compiles ahead of time
            // rather than parsing at runtime.
            InitializeComponent();
        }


        #endregion
    }
}
