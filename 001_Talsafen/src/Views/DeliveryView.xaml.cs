/*
 * Code-behind whose constructor builds this view's controls from its paired XAML markup.
 */
namespace Talsafen.Views
{
	using Talsafen.ViewModels;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	public partial class DeliveryView
	{
		public DeliveryView()
		{
			InitializeComponent();
		}
	}
}
