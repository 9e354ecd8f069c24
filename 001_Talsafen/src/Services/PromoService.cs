/*
 * Loads the featured promotion through the injected API and exposes its link, image and mobile
 * banners as settable properties for callers.
 */
using Talsafen.Api;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Talsafen.Models;

namespace Talsafen.Services
{
    public class PromoService : IPromoService
    {
        private IKickbackApi _api;

        public string DestinationUrl { get; set; }
        public string PromotionImage { get; set; }
        public List<PromoBanner> MobileBanners { get; set; }

        public PromoService(IKickbackApi api)
        {
            _api = api;
        }

        public async Task GetFeaturedPromo()
        {
            var response = await _api.GetFeaturedPromotion();

            // A null response or any status other than Nominal leaves all three properties at
            // their previous values, which start as null.
            if (response?.StatusCode == Enums.ReturnType.Nominal)
            {
                DestinationUrl = response.DestinationUrl;
                PromotionImage = response.ImageUrl;
                MobileBanners = response.MobileBanners;
            }
        }
    }
}
