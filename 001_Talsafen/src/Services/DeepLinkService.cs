/*
 * Turns a deep link string into navigation state. Setting DeepLink builds DeepLinkUri and then
 * sorts the link into a kind. It stores one identifier from the query string and raises the
 * matching ShouldNavigateTo flag for other code to read. The injected navigation service is only
 * stored.
 */
using Prism.Navigation;
using System;
using Xamarin.Forms;

namespace Talsafen.Services
{
    public class DeepLinkService : IDeepLinkService
    {
        INavigationService _navigationService;
        public DeepLinkService(INavigationService navigationService)
        {
            _navigationService = navigationService;


        }
        string deepLink;
        public string DeepLink
        {
            get { return deepLink; }
            // Null, empty or whitespace input is stored but leaves DeepLinkUri and the flags
            // untouched. Any other value must be an absolute URI, or the Uri constructor throws
            // before the link is sorted.
            set {

                deepLink = value;
                if(string.IsNullOrWhiteSpace(deepLink))
                    return;
                DeepLinkUri = new Uri(deepLink);
                SetDeepLinkNavPath();

            }
        }

        public string OfferId { get; set; }
        public string ClubId { get; set; }
        public string PromoCode { get; set; }
        public bool ShouldNavigateToOffer { get; set; }
        public bool ShouldNavigateToPromo { get; set; }
        public bool ShouldNavigateToClub { get; set; }
        public Uri DeepLinkUri { get; set; }

        /// <summary>
        /// The link text is checked in the order offers, clubs, promotions, and the first match
        /// wins, so a link containing both "offers" and "clubs" sets only OfferId. A missing query
        /// key leaves the id null but still sets the flag.
        /// </summary>
        public void SetDeepLinkNavPath()
        {
            var deeplink = DeepLink;
            if (deeplink != null)
            {
                if (deeplink.Contains("offers"))
                {
                    OfferId = System.Web.HttpUtility.ParseQueryString(DeepLinkUri.Query).Get("offer_id");
                    ShouldNavigateToOffer = true;
                    return;
                }
                if (deeplink.Contains("clubs"))
                {
                    ClubId = System.Web.HttpUtility.ParseQueryString(DeepLinkUri.Query).Get("club_id");
                    ShouldNavigateToClub = true;
                    return;
                }
                if (deeplink.Contains("promotions"))
                {
                    PromoCode = System.Web.HttpUtility.ParseQueryString(DeepLinkUri.Query).Get("promo_code");
                    ShouldNavigateToPromo = true;
                    return;
                }

            }
        }
    }
}
