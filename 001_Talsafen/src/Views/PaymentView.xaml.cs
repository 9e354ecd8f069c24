/*
 * Code-behind for a Xamarin.Forms ContentView, a piece of UI that can be placed inside pages, with
 * its markup held in XAML.
 */
namespace Talsafen.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Payment view.
    /// </summary>
    public partial class PaymentView : ContentView
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public PaymentView()
        {
            // Creates the child controls declared in the paired XAML file.
            InitializeComponent();
        }


        #endregion
    }
}
