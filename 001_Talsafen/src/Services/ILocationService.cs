/*
 * Fetches locations inside a bounding box, optionally narrowed by an offer and a card number, and
 * wraps GPS permission checks and position lookup. BOUNDS_ALL supplies a fixed box, and
 * LastGpsPosition holds a settable location.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Talsafen.Helpers;
using Talsafen.Models;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;
using Xamarin.Forms.Maps;

namespace Talsafen.Services
{
	public interface ILocationService
	{
		Task<List<ILocation>> GetLocations(BoundingBox bounds);
        
        Task<List<ILocation>> GetLocationsForOffer(BoundingBox bounds, Offer offer, string cardNumber);

        BoundingBox BOUNDS_ALL { get; }

        Location LastGpsPosition { get; set; }

        Task<ResponseStatus> CheckGpsPermission<T>(T permission) where T : BasePermission;

        /// <summary>
        /// Both permission methods are generic over BasePermission, so callers pass the exact
        /// permission type to check.
        /// </summary>
        Task<ResponseObj<Position>> TryGetGpsPosition<T>(T permission) where T : BasePermission;

        /// <summary>
        /// Takes the same ResponseObj&lt;Position&gt; type that TryGetGpsPosition returns, so that
        /// result can be passed straight in; additionalAction defaults to null.
        /// </summary>
        void Show_GpsWarning(ResponseObj<Position> locationResponse, BasePermission permission, string msg, System.Action additionalAction = null);
    }
}
