using Xamarin.Forms;

namespace Talsafen.Controls
{
    /// <summary>
    /// The offers header (radius picker) above a wrapping FlexView of OfferCells bound to the
    /// view model's Offers. Tapping a cell selects its offer, which opens the offer's details; its
    /// clip button runs the view model's ClipOfferCommand.
    /// </summary>
    public class OffersWithHeader : StackLayout
    {
        public OffersWithHeader()
        {
            Spacing = 0;
            FlexView = new FlexLayout { Wrap = FlexWrap.Wrap, JustifyContent = FlexJustify.SpaceAround };
            FlexView.SetBinding(BindableLayout.ItemsSourceProperty, "Offers");
            BindableLayout.SetItemTemplate(FlexView, new DataTemplate(() =>
            {
                var cell = new OfferCell();
                cell.SetBinding(WidthRequestProperty, nameof(IOffer.CellWidth));
                cell.SetBinding(OfferCell.ClipCommandProperty, new Binding("BindingContext.ClipOfferCommand", source: this));
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) =>
                {
                    if (BindingContext is ViewModels.OffersViewModel vm)
                        vm.SelectedOffer = (IOffer)cell.BindingContext;
                };
                cell.GestureRecognizers.Add(tap);
                return cell;
            }));
            Children.Add(new OffersHeader());
            Children.Add(FlexView);
        }

        public FlexLayout FlexView { get; }
    }
}
