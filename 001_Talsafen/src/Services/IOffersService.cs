/*
 * Keeps the offers list's radius choice and last-update times, refreshes offers from an optional
 * position and a bounding box, and filters them into an observable collection for display. It also
 * manages offer tracking, both immediately and as a delayed background run. Bybe offers and
 * catalog offers each have their own fetch, and FindOffer looks one offer up by its string id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Talsafen.Helpers;
using Talsafen.Models;
using Talsafen.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms.Maps;

namespace Talsafen.Services
{
    public interface IOffersService
    {
        List<CheckedData> RadiusOptions { get; }
        int SelectedRadius { get; set; }

        DateTime LastBybeOffersUpdate { get; set; }
        DateTime LastOffersUpdate { get; set; }

        void TryFlipClip(IOffer offer);

        // Update our list of offers 
        Task<string> UpdateOffers(bool includeRestricted, Position? position, BoundingBox boundingBox);

        /// <summary>
        /// isDoneAfterRadiusChange defaults to false, so callers that omit it get false.
        /// </summary>
        Task<ObservableCollection<IOffer>> FilterOffersForView(bool isRestricted, bool isClipped, OffersFilterFlag curRestriction, bool isDoneAfterRadiusChange = false);
        void TrackAllOffersNow();

        void ClearTrackingSession();
        /// <summary>
        /// delayMs is the wait, in milliseconds, before the background tracking run.
        /// </summary>
        void ScheduleTrackOffersOnBackGround(int delayMs);
        /// <summary>
        /// showLoading defaults to true, so callers must pass false to suppress it.
        /// </summary>
        Task<bool> UpdateAllBybeOffers(Position? position, bool showLoading = true);

        Task<List<CatalogOffer>> GetCatalogOffers();
        IOffer FindOffer(string offerId);
    }
}
