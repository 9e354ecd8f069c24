/*
 * Builds the home screen. Based on a settings string, it picks one of two club-and-offer layouts
 * and keeps the offers header's flex layout. It also resolves the offers service from the Prism
 * container and hooks the scroll view's Scrolled event. Each property raises PropertyChanged only
 * when its value actually changes. On Android only, each layout pass sizes BoxView to the screen
 * width left over beside TitleStack.
 */
using Acr.UserDialogs;
using Talsafen.Extensions;
using Talsafen.Services;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talsafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : ContentView, IOffersView
    {
        FlexLayout _flexView;
        IOffersService _offersService;
        double _shownY, _scrollY_Offset;
        int _shownN;
        /// <summary>
        /// Taken from whichever layout the constructor builds, and the source of FlexView.
        /// </summary>
        private Controls.OffersWithHeader _offersWithHeader;

        public HomeView()
        {
            InitializeComponent();
            // The clubs and offers come in the layout that Settings.ClubsOffersLayout names.
            var container = Prism.PrismApplicationBase.Current.Container;
            // Any other value, including null, falls through to the toggle layout.
            if (Resx.Settings.ClubsOffersLayout == "Vertical")
            {
                var layout = new Controls.ClubsOffersVerticalLayout();
                _offersWithHeader = layout.OffersWithHeader;
                MainStack.Children.Add(layout);
            }
            else
            {
                // Only the toggle layout is given an IUserService, resolved from the same
                // container.
                var layout = new Controls.ClubsOffersToggleLayout(container.Resolve<IUserService>());
                _offersWithHeader = layout.OffersWithHeader;
                MainStack.Children.Add(layout);
            }
            // This must come after the branch above, because it reads _offersWithHeader, which one
            // of the two layouts assigned.
            FlexView = _offersWithHeader.FlexView;
            // Offers scrolled into view are tracked as shown.
            OffersService = container.Resolve<IOffersService>();
            homeScrollView.Scrolled += this.Offers_Scrolled;
        }

        public FlexLayout FlexView
        {
            get => _flexView;
            set
            {
                // Reassigning the same instance returns early, so no PropertyChanged event is
                // raised.
                if (Equals(_flexView, value))
                    return;
                _flexView = value;
                OnPropertyChanged();
            }
        }

        public IOffersService OffersService
        {
            get => _offersService;
            set
            {
                if (Equals(_offersService, value))
                    return;
                _offersService = value;
                OnPropertyChanged();
            }
        }

        public double ShownY
        {
            get => _shownY;
            set
            {
                // The comparison is exact, so any differing double, however small the difference,
                // notifies.
                if (_shownY == value)
                    return;
                _shownY = value;
                OnPropertyChanged();
            }
        }

        public int ShownN
        {
            get => _shownN;
            set
            {
                if (_shownN == value)
                    return;
                _shownN = value;
                OnPropertyChanged();
            }
        }

        public double ScrollY_Offset
        {
            get => _scrollY_Offset;
            set
            {
                if (_scrollY_Offset == value)
                    return;
                _scrollY_Offset = value;
                OnPropertyChanged();
            }
        }


        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);
            // Other platforms keep the base layout unchanged.
            if (Device.RuntimePlatform != Device.Android)
                return;

            double title_width = TitleStack.Width; // pick up the true width of TitleStack
            // Before TitleStack has been laid out, its Width is not yet positive, so the pass is
            // skipped.
            if (title_width <= 0)
                return;

            // MainDisplayInfo.Width is in pixels, and dividing by Density gives the same units as
            // TitleStack.Width. For example, 1080 px at density 2.75 gives about 392.7; with a
            // title width of 200, BoxView gets about 192.7.
            double screen_width = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Width / Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Density;

            BoxView.WidthRequest = screen_width - title_width;
        }

    }
}
