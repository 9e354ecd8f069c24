/*
 * Code-behind whose constructor loads the page's layout and controls from its paired XAML.
 */
namespace Talsafen.Views
{
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	public partial class DeliveryPage
	{
		public DeliveryPage()
		{
			InitializeComponent();
		}
	}
}
