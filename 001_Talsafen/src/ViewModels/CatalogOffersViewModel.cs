/*
 * Fetches catalog offers from the offers service each time the view model becomes active and
 * publishes them through CatalogOffers for binding. A separate helper sorts a list of offers into
 * point-value buckets labelled for display. The bindable setters raise PropertyChanged only when
 * the new value differs from the old one.
 */
using System.Collections.Generic;
using System.Linq;
using Talsafen.Models;
using Talsafen.Services;
using Prism.Navigation;
using Prism.Services;

namespace Talsafen.ViewModels {
	public class CatalogOffersViewModel : ViewModelBase {
		IOffersService _offersService;
		protected IOffersService OffersService {
			get => this._offersService;
			set {
				if( Equals( this._offersService, value ) ) return;
				this._offersService = value;
				this.OnPropertyChanged();
			}
		}

		List<CatalogOffer> _catalogOffers = null;
		public List<CatalogOffer> CatalogOffers {
			get => this._catalogOffers;
			set {
				if( Equals( this.CatalogOffers, value ) ) return;
				this._catalogOffers = value;
				this.OnPropertyChanged();
			}
		}

		List<CatalogGroup> _catalogGroups = null;
		public List<CatalogGroup> CatalogGroups {
			get => this._catalogGroups;
			set {
				if( Equals( this.CatalogGroups, value ) ) return;
				this._catalogGroups = value;
				this.OnPropertyChanged();
			}
		}

		List<CatalogGroup> _groupedItems = new List<CatalogGroup>();
		public List<CatalogGroup> GroupedItems {
			get => this._groupedItems;
			private set {
				if( Equals( this.GroupedItems, value ) ) return;
				this._groupedItems = value;
				this.OnPropertyChanged();
			}
		}

		public CatalogOffersViewModel( INavigationService navigationService, IPageDialogService pageDialogService, IDeviceService deviceService, IAnalyticsService analyticsService, IOffersService offersService )
			: base( navigationService, pageDialogService, deviceService, analyticsService ) {
			this.OffersService = offersService;
		}

		public override void OnAppearing() {
			base.OnAppearing();
		}

		/// <summary>
		/// This is async void, so the base activation runs first and the awaited list replaces
		/// CatalogOffers later; an exception from GetCatalogOffers is not caught here.
		/// </summary>
		internal override async void OnIsActive() {
			base.OnIsActive();
			// Setting the list through the property raises PropertyChanged, so bound views refresh
			// once the fetch completes.
			this.CatalogOffers = await this.OffersService.GetCatalogOffers();
		}

		public override void OnNavigatedTo( INavigationParameters parameters ) {
			base.OnNavigatedTo( parameters );
		}

		/// <summary>
		/// Buckets keep the order in which each point value first appears: offers worth 50, 100 and
		/// 50 give "50 PTS" holding two offers, then "100 PTS" holding one. An empty list gives an
		/// empty result.
		/// </summary>
		public List<CatalogGroup> GetCatalogGroup( List<CatalogOffer> catalogOffers ) {
			return ( from o in catalogOffers
					 group o by o.PointsToAdd into r
					 select new CatalogGroup( r.ToList() ) { PointsToAdd = r.Key + " PTS" } ).ToList();
		}
	}
}
