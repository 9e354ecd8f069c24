using FFImageLoading.Forms;
using Talsafen.Helpers;
using Talsafen.Models;
using Talsafen.Services;
using Talsafen.ViewModels;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Talsafen.Views
{
    /// <summary>
    /// Every member has a setter, so code holding only this interface can both read and replace the
    /// layout, scroll values and service.
    /// </summary>
    public interface IOffersView
    {
        FlexLayout FlexView { get; set; }
        double ShownY { get; set; }
        int ShownN { get; set; }

        double ScrollY_Offset { get; set; } 
        IOffersService OffersService { get; set; }
    }
}
