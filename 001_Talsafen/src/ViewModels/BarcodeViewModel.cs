/*
 * Supplies the barcode screen with the member's card number, both as stored and converted by
 * BarcodeUtils.To2UPC_A, along with a background color chosen from a setting and the member's
 * groups. All values come from the injected user service, and the back command returns to the
 * previous page without passing parameters.
 */
using System.Linq;
using Talsafen.Extensions;
using Talsafen.Helpers;
using Talsafen.Resx;
using Talsafen.Services;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Talsafen.ViewModels {
	public class BarcodeViewModel : ViewModelBase {
		IUserService _userService;

		DelegateCommand _backCommand;
		public DelegateCommand BackCommand {
			get => _backCommand;
			private set {
				if( Equals( _backCommand, value ) ) return;
				_backCommand = value;
				OnPropertyChanged();
			}
		}

		public BarcodeViewModel( INavigationService navigationService, IPageDialogService pageDialogService, IDeviceService deviceService, IAnalyticsService analyticsService, IUserService userService )
			: base( navigationService, pageDialogService, deviceService, analyticsService ) {
			this._userService = userService;
			this.BackCommand = new DelegateCommand( () => this.NavigationService.GoBackAsync( null, true, true ) );
		}

		public Color BackgroundColor {
			get {
				// The employee color applies only when the setting is on and some member group has
				// number "1"; a null MemberGroups gives null, which does not equal true, so the
				// standard color is used.
				if( Settings.UseEmployeeBarcodeBackground.ToBoolean() && this._userService.MemberGroups?.Any( m => m.GroupNumber == "1" ) == true ) {
					return Colors.EmployeeBarcodeBackgroundColor.ToColor();
				}
				return Colors.BarcodeBackgroundColor.ToColor();
			}
		}

		/// <summary>
		/// Neither card property raises change notifications, so a bound view shows whatever the
		/// service holds at the moment it reads them.
		/// </summary>
		public string CardNumber => this._userService?.CardNumber;
		public string CardNumberUpc => BarcodeUtils.To2UPC_A( this._userService?.CardNumber );
	}
}
