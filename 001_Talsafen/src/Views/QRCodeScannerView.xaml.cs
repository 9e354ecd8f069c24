/*
 * Code-behind for a XAML-compiled embeddable view; construction only loads its markup layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talsafen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QRCodeScannerView : ContentView
	{
		public QRCodeScannerView ()
		{
			InitializeComponent ();
		}
	}
}
