/*
 * Code-behind for a full-screen Xamarin.Forms page whose layout lives entirely in its XAML.
 */
namespace Talsafen.Views
{
    using Xamarin.Forms;

    using Talsafen.Resx;

    /// <summary>
    /// Payment page.
    /// </summary>
    public partial class PaymentPage : ContentPage
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public PaymentPage()
        {
            // Loads that XAML, and without this call the page shows no content.
            InitializeComponent();
        }


        #endregion
    }
}
