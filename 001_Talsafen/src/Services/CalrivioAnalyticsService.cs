/*
 * Sends offer tracking events to the loyalty API. Each event carries the current card number from
 * the user service, the status enum's name as text and the fixed channel "app".
 */
using Talsafen.Api;
using Talsafen.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace Talsafen.Services
{
    public class CalrivioAnalyticsService : ICalrivioAnalyticsService
    {
        private IKickbackApi _api;
        private IUserService _userService;

        private const string Channel = "app";

        public enum TrackingStatus { Delivered, Loaded, Impression, Clicked}

        public CalrivioAnalyticsService(IKickbackApi api, IUserService userService)
        {
            _api = api;
            _userService = userService;
        }

        /// <summary>
        /// A null list sends nothing. An empty list is still sent, with an empty id string.
        /// </summary>
        public void TrackOffersList(List<string> offerIdList, TrackingStatus status)
        {
            if(offerIdList == null)
            {
                return;
            }
            // Ids are joined with commas, so ["12", "40"] becomes "12,40".
            var offersIds = string.Join(",", offerIdList);
            _api.TrackOfferSent(_userService.CardNumber, offersIds, status.ToString(), Channel);
        }

        public void TrackOfferClicked(string offerId, TrackingStatus status)
        {
            // A null, empty or whitespace id sends nothing.
            if (string.IsNullOrWhiteSpace(offerId))
            {
                return;
            }
            _api.TrackOfferSent(_userService.CardNumber, offerId, status.ToString(), Channel);
        }
    }
}
