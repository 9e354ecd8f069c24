/*
 * Code-behind for a XAML-compiled page; its constructor only loads the markup-defined layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talsafen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QRCodeScannerPage : ContentPage
	{
		public QRCodeScannerPage ()
		{
			InitializeComponent ();
		}
	}
}
