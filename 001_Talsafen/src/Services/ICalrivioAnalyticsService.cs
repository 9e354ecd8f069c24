/*
 * Contract for offer tracking; statuses use the enum nested in the concrete service.
 */
using System.Collections.Generic;

namespace Talsafen.Services
{
    public interface ICalrivioAnalyticsService
    {
        void TrackOffersList(List<string> offerIdList, CalrivioAnalyticsService.TrackingStatus status);
        void TrackOfferClicked(string offerId, CalrivioAnalyticsService.TrackingStatus status);
    }
}
