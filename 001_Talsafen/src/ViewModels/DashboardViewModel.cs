/*
 * Hosts the dashboard's tabs and forwards lifecycle calls to them: activation, appearing and
 * navigation go to the current tab, while disappearing and initialization go to every tab.
 * Changing SelectedIndex deactivates the old tab, activates the new one and copies its title.
 * TabWidth is recalculated whenever the tab collection changes, and the strip gets taller on
 * devices with a bottom safe-area inset. While the page is shown, a "UserLoggedOut" message sends
 * the view back to the first tab.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Talsafen.Resx;
using Talsafen.Services;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Talsafen.ViewModels {
	public class DashboardViewModel : ViewModelBase, IInitialize {
		IPlatformService _platformService;

		/// <summary>
		/// The default strip height is 49; the constructor switches it to 83 when the bottom inset
		/// is above zero.
		/// </summary>
		double _tabStripHeight = 49;
		public double TabStripHeight {
			get => this._tabStripHeight;
			set {
				if( this._tabStripHeight == value ) return;
				this._tabStripHeight = value;
				this.OnPropertyChanged();
			}
		}

		double _tabWidth = 0;
		public double TabWidth {
			get => this._tabWidth;
			set {
				if( this._tabWidth == value ) return;
				this._tabWidth = value;
				this.OnPropertyChanged();
			}
		}

		bool _useSafeArea = false;
		public bool UseSafeArea {
			get => this._useSafeArea;
			set {
				if( this._useSafeArea == value ) return;
				this._useSafeArea = value;
				this.OnPropertyChanged();
			}
		}

		ObservableCollection<ViewModelBase> _tabViewModels;
		public ObservableCollection<ViewModelBase> TabViewModels {
			get => this._tabViewModels;
			set {
				if( Equals( this.TabViewModels, value ) ) return;
				this._tabViewModels = value;
				this.OnPropertyChanged( nameof( this.CurrentTabViewModel ) );
				this.OnPropertyChanged();
			}
		}

		/// <summary>
		/// Indexes TabViewModels directly by SelectedIndex, so the index has to fall within the
		/// collection.
		/// </summary>
		public ViewModelBase CurrentTabViewModel => this.TabViewModels[this.SelectedIndex];

		int _selectedIndex;
		public int SelectedIndex {
			get => this._selectedIndex;
			set {
				if( this._selectedIndex == value ) return;

				// The old tab is switched off before the index changes; a negative previous index
				// skips this step.
				if( this._selectedIndex >= 0 && this.TabViewModels[this._selectedIndex] != null ) {
					this.TabViewModels[this._selectedIndex].IsActive = false;
				}

				this._selectedIndex = value;
				this.OnPropertyChanged( nameof( this.CurrentTabViewModel ) );
				this.OnPropertyChanged();

				// A null slot leaves the dashboard Title unchanged and activates nothing.
				if( this.TabViewModels[this._selectedIndex] != null ) {
					this.TabViewModels[this._selectedIndex].IsActive = true;
					this.Title = this.TabViewModels[this._selectedIndex].Title;
				}
			}
		}

		public DashboardViewModel( INavigationService navigationService, IPageDialogService pageDialogService, IDeviceService deviceService, IAnalyticsService analyticsService, IPlatformService platformService )
			: base( navigationService, pageDialogService, deviceService, analyticsService ) {
			this._platformService = platformService;
			this.TabViewModels = new ObservableCollection<ViewModelBase>();
			// Subscribing before any tab is added means every addition or removal recalculates
			// TabWidth.
			this.TabViewModels.CollectionChanged += this.UpdateTabWidth;
			if( this._platformService.SafeAreaInsets.Bottom > 0 ) {
				this.UseSafeArea = true;
				this.TabStripHeight = 83;
			}
		}

		~DashboardViewModel() {
			this.TabViewModels.CollectionChanged -= this.UpdateTabWidth;
		}

		void UpdateTabWidth( object sender, NotifyCollectionChangedEventArgs e ) {
			// Converts the screen width from pixels to device-independent units and splits it
			// evenly across the tabs: 1080 px at density 3 with 4 tabs gives 90 per tab.
			this.TabWidth = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density / this.TabViewModels.Count;
		}

		internal override void OnIsActive() {
			base.OnIsActive();
			this.CurrentTabViewModel?.OnIsActive();
		}

		public override void OnAppearing() {
			base.OnAppearing();
			// This is paired with the Unsubscribe in OnDisappearing, so the handler runs only
			// while the page is on screen.
			MessagingCenter.Subscribe<object>( this, "UserLoggedOut", this.UserLoggedOut );
			this.CurrentTabViewModel?.OnAppearing();
		}

		/// <summary>
		/// Returns to tab 0, and if that tab is a HomeViewModel, refreshes its properties and
		/// reloads its offers.
		/// </summary>
		void UserLoggedOut( object sender ) {
			this.SelectedIndex = 0;
			( this.CurrentTabViewModel as HomeViewModel )?.UpdateProperties();
			( this.CurrentTabViewModel as HomeViewModel )?.UpdateAndFilterOffers( true, false, false );
		}

		public override void OnDisappearing() {
			base.OnDisappearing();
			MessagingCenter.Unsubscribe<object>( this, "UserLoggedOut" );
			// Every tab is told it is disappearing, not only the current one, although only the
			// current tab receives OnAppearing.
			foreach( var tab in this.TabViewModels ) {
				tab?.OnDisappearing();
			}
		}

		public override void OnNavigatedTo( INavigationParameters parameters ) {
			base.OnNavigatedTo( parameters );

			this.CurrentTabViewModel?.OnNavigatedTo( parameters );
		}

		/// <summary>
		/// Passes the parameters to each tab that implements IInitialize, in collection order.
		/// </summary>
		public void Initialize( INavigationParameters parameters ) {
			foreach( var tab in this.TabViewModels ) {
				if( tab is IInitialize vm ) {
					vm.Initialize( parameters );
				}
			}
		}
	}
}
