/*
 * Code-behind for a XAML-defined page; it adds no logic beyond loading the compiled markup.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Prism.Navigation;
using Acr.UserDialogs;

namespace Talsafen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TransactionHistoryPage : ContentPage
	{
		public TransactionHistoryPage()
		{
			// Builds the controls declared in the XAML, so named elements exist only after this
			// call.
			InitializeComponent();
		}
	}
}
