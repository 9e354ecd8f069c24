/*
 * Gives an offers view its flex layout, shown position and count, scroll offset and a settable
 * offers service.
 */
using Talsafen.Services;
using Xamarin.Forms;

namespace Talsafen.Views
{
    public interface IOffersView
    {
        FlexLayout FlexView { get; set; }
        double ShownY { get; set; }
        int ShownN { get; set; }

        double ScrollY_Offset { get; set; } 
        IOffersService OffersService { get; set; }
    }
}
