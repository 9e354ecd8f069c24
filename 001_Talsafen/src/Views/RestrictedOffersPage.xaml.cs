using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Talsafen.ViewModels;


namespace Talsafen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RestrictedOffersPage : ContentPage
	{
		/// <summary>
		/// The message names must match those the view model sends exactly, or the banner never
		/// moves.
		/// </summary>
		public RestrictedOffersPage()
		{
			InitializeComponent();

			// Animate banner
			MessagingCenter.Subscribe<RestrictedOffersViewModel>(this, "Animate Banner", (vm) =>
			{
				AnimateBanner(vm);
			});

			// Close banner
			MessagingCenter.Subscribe<RestrictedOffersViewModel>(this, "Close Banner", (vm) => {
				CloseBanner(vm);
			});
		}

		~RestrictedOffersPage()
		{
			// Unsubscribe from restricted offers banner
			MessagingCenter.Unsubscribe<RestrictedOffersViewModel>(this, "Animate Banner");

			// Unsubscribe from close banner
			MessagingCenter.Unsubscribe<RestrictedOffersViewModel>(this, "Close Banner");
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}

		private void AnimateBanner(RestrictedOffersViewModel vm)
		{
			// Checking if frame is already visible 
			if (Banner.IsVisible) return;

			// Animate banner info view from top of page and set to visible
			Banner.IsVisible = true;
			// Offsetting by its own Y plus height puts the banner's bottom edge at the page top,
			// so it starts fully off-screen and then slides down to its layout position.
			Banner.TranslationY = -Banner.Y - Banner.Height;
			Banner.TranslateTo(0, 0, 500, Easing.CubicOut);
		}

		private async void CloseBanner(OffersViewModel vm)
		{
			// Checking if frame is already not visible
			if (!Banner.IsVisible) return;

			// Animate banner info view to top of page and set to not visible
			await Banner.TranslateTo(0, -Banner.Y - Banner.Height, 500, Easing.CubicIn);
			// Hidden only after the slide-up finishes, so the exit animation stays visible.
			Banner.IsVisible = false;
			// Shows the restricted button again once the banner is gone.
			vm.RestrictedButtonVisible = true;
		}
	}
}
