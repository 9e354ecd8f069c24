/*
 * Holds a promotion's destination URL, image and a list of mobile banners, alongside an
 * asynchronous GetFeaturedPromo call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Talsafen.Models;

namespace Talsafen.Services
{
    public interface IPromoService
    {
        string DestinationUrl { get; set; }
		string PromotionImage { get; set; }
        List<PromoBanner> MobileBanners{get; set;}
        Task GetFeaturedPromo();
    }
}
