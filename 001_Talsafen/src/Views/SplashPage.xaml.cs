/*
 * Code-behind for a XAML-compiled page with no logic beyond building its markup layout.
 */
using Talsafen.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talsafen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SplashPage : ContentPage
	{
		public SplashPage ()
		{
			InitializeComponent ();
		}
	}
}
