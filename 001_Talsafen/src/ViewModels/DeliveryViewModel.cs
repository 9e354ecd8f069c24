/*
 * Gives the delivery screen two commands, each opening the page registered as "web" with a URL
 * taken from Settings and a title taken from the string resources. The two paths are identical
 * apart from which URL and title they pass, and both are wired up in the constructor.
 */
using Talsafen.Resx;
using Talsafen.Services;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Talsafen.ViewModels {
	public class DeliveryViewModel : ViewModelBase {
		/// <summary>
		/// Each command is assigned once in the constructor; the private setter still raises
		/// PropertyChanged so bindings made before assignment update.
		/// </summary>
		DelegateCommand _navigateToDelivery1Command;
		public DelegateCommand NavigateToDelivery1Command {
			get => this._navigateToDelivery1Command;
			private set {
				if( Equals( this._navigateToDelivery1Command, value ) ) return;
				this._navigateToDelivery1Command = value;
				this.OnPropertyChanged();
			}
		}

		DelegateCommand _navigateToDelivery2Command;
		public DelegateCommand NavigateToDelivery2Command {
			get => this._navigateToDelivery2Command;
			private set {
				if( Equals( this._navigateToDelivery2Command, value ) ) return;
				this._navigateToDelivery2Command = value;
				this.OnPropertyChanged();
			}
		}

		public DeliveryViewModel( INavigationService navigationService, IPageDialogService pageDialogService, IDeviceService deviceService, IAnalyticsService analyticsService )
			: base( navigationService, pageDialogService, deviceService, analyticsService ) {
			this.NavigateToDelivery1Command = new DelegateCommand( this.NavigateToDelivery1 );
			this.NavigateToDelivery2Command = new DelegateCommand( this.NavigateToDelivery2 );
		}

		/// <summary>
		/// This is async void so it can be used directly as the command's action; an exception from
		/// NavigateAsync is not caught here.
		/// </summary>
		async void NavigateToDelivery1() {
			// The "source" and "title" keys carry the first delivery URL and its localized title
			// to the "web" page.
			var navigationParams = new NavigationParameters {
				{ "source", Settings.DeliveryUrl },
				{ "title", Strings.DeliveryUrl1Title }
			};
			await this.NavigationService.NavigateAsync( "web", navigationParams );
		}

		/// <summary>
		/// Mirrors NavigateToDelivery1 but passes DeliveryUrl2 and its own title.
		/// </summary>
		async void NavigateToDelivery2() {
			var navigationParams = new NavigationParameters {
				{ "source", Settings.DeliveryUrl2 },
				{ "title", Strings.DeliveryUrl2Title }
			};
			await this.NavigationService.NavigateAsync( "web", navigationParams );
		}
	}
}
