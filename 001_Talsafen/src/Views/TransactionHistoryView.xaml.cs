/*
 * Code-behind for a reusable XAML-defined view; it adds no logic beyond loading its markup.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Prism.Navigation;
using Acr.UserDialogs;

namespace Talsafen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TransactionHistoryView : ContentView
	{
		public TransactionHistoryView()
		{
			// Builds the controls declared in the XAML, so named elements exist only after this
			// call.
			InitializeComponent();
		}
	}
}
