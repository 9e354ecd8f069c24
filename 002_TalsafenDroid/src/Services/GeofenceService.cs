using Android.App;
using Android.Content;
using Android.OS;

namespace Talsafen.Droid.Services
{
    /// <summary>
    /// Started by MainActivity while nearby-offer geofences are monitored, so Android keeps the
    /// process alive for the location updates that LocationUpdateBroadcastReceiver handles.
    /// </summary>
    [Service]
    public class GeofenceService : Service
    {
        public override IBinder OnBind(Intent intent) => null;

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
    }
}
