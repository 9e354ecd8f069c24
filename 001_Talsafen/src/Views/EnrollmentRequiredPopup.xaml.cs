/*
 * Popup page whose constructor builds its layout from the paired XAML markup.
 */
using Rg.Plugins.Popup.Pages;

using Xamarin.Forms;

namespace Talsafen.Views
{
	public partial class EnrollmentRequiredPopup : PopupPage
	{
		public EnrollmentRequiredPopup()
		{
            InitializeComponent();
		}
	}
}
