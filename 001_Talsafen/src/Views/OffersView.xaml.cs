/*
 * A Xamarin.Forms view that holds an offers flex layout, an offers service and three scroll values
 * as properties that raise change notifications. The constructor takes the flex layout from the
 * _offersWithHeader child, resolves the service from the Prism container, and hooks
 * Offers_Scrolled to the scroll view's Scrolled event. Each setter returns early on an unchanged
 * value, so listeners hear only real changes.
 */
using System;
using Prism.Ioc;
using Talsafen.Extensions;

using Xamarin.Forms;

namespace Talsafen.Views {
    public partial class OffersView : ContentView, IOffersView {
        FlexLayout flexView;
        private Talsafen.Services.IOffersService offersService;
        private double shownY;
        private int shownN;
        private double scrollY_Offset;

        public OffersView() {
            // This must run first, because it creates _offersWithHeader and _scrollViewOffers,
            // which the next lines read.
            InitializeComponent();
            // Offers scrolled into view are tracked as shown.
            FlexView = _offersWithHeader.FlexView;
            // The Prism application container must already be set up when this view is
            // constructed.
            OffersService = Prism.PrismApplicationBase.Current.Container.Resolve<Talsafen.Services.IOffersService>();
            _scrollViewOffers.Scrolled += this.Offers_Scrolled;
        }

        public FlexLayout FlexView {
            get => flexView;
            set {
                // object.Equals also handles null on either side, so clearing an already-null
                // field raises no notification.
                if(object.Equals(flexView, value))
                    return;
                flexView = value;
                OnPropertyChanged();
            }
        }

        public Talsafen.Services.IOffersService OffersService {
            get => offersService;
            set {
                if(object.Equals(offersService, value))
                    return;
                offersService = value;
                OnPropertyChanged();
            }
        }

        public double ShownY {
            get => shownY;
            set {
                // The comparison is exact, so any difference between doubles, however tiny, raises
                // a notification.
                if(shownY == value)
                    return;
                shownY = value;
                OnPropertyChanged();
            }
        }
        public int ShownN {
            get => shownN;
            set {
                if(shownN == value)
                    return;
                shownN = value;
                OnPropertyChanged();
            }
        }

        public double ScrollY_Offset {
            get => scrollY_Offset;
            set {
                if(scrollY_Offset == value)
                    return;
                scrollY_Offset = value;
                OnPropertyChanged();
            }
        }
    }
}
