/*
 * Shows one club passed in under the "club" navigation key, exposing its fields as flat read-only
 * properties for binding. Each navigation to the page also records a screen view with the
 * analytics service.
 */
using Talsafen.Extensions;
using Talsafen.Models;
using Talsafen.Resx;
using Talsafen.Services;
using Prism.Navigation;
using Prism.Services;

namespace Talsafen.ViewModels {
	public class ClubDetailsViewModel : ViewModelBase {
		Club _club = null;

		/// <summary>
		/// Read once from settings when the view model is built; later setting changes do not reach
		/// this instance.
		/// </summary>
		public bool ShowLocation { get; } = Settings.ClubDetailsShowLocationName.ToBoolean();

		public ClubDetailsViewModel( INavigationService navigationService, IPageDialogService pageDialogService, IDeviceService deviceService, IAnalyticsService analyticsService )
			: base( navigationService, pageDialogService, deviceService, analyticsService ) {
		}

		/// <summary>
		/// The setter raises change events for every derived property and then for Club itself,
		/// because those properties only forward the club's fields and have no notifications of
		/// their own.
		/// </summary>
		public Club Club {
			get => this._club;
			set {
				if( Equals( this._club, value ) ) return;
				this._club = value;
				this.OnPropertyChanged( nameof( this.ClubImageUrl ) );
				this.OnPropertyChanged( nameof( this.Name ) );
				this.OnPropertyChanged( nameof( this.Punches ) );
				this.OnPropertyChanged( nameof( this.LocationName ) );
				this.OnPropertyChanged( nameof( this.Description ) );
				this.OnPropertyChanged( nameof( this.Details ) );
				this.OnPropertyChanged();
			}
		}

		/// <summary>
		/// Each forwarded value is null while no club has been set.
		/// </summary>
		public string ClubImageUrl => this.Club?.ClubImageUrl;
		public string Name => this.Club?.Name;
		public string Punches => this.Club?.Punches;
		public string LocationName => this.Club?.LocationName;
		public string Description => this.Club?.Description;
		public string Details => this.Club?.Details;

		public override void OnNavigatedTo( INavigationParameters parameters ) {
			base.OnNavigatedTo( parameters );
			// When the key is missing, the current club stays in place and the screen view is
			// still tracked.
			if( parameters.ContainsKey( "club" ) ) {
				this.Club = parameters.GetValue<Club>( "club" );
			}
			AnalyticsService.TrackScreen( "Club Details Page", "ClubDetailsPage.xaml" );
		}
	}
}
