using System.Threading.Tasks;
using Talsafen.Helpers;
using Plugin.Geofence;
using Xamarin.Forms.Maps;

namespace Talsafen.Services
{
    public interface IGeofencingService
    {
        bool BackgroundLocationIsStarted { get; }
        bool WaitingForGpsOn { get; }

        /// <summary>
        /// locationResponse has the type TryGetGpsPosition returns, so that result can be passed
        /// straight in.
        /// </summary>
        Task ToggleGeoFences(bool on, ResponseObj<Position> locationResponse );

        void ShowPermissionsReminderForNotifyNearbyOffers();
    }
}
