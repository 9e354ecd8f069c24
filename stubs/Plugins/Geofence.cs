// Stand-in for Plugin.Geofence: circular regions monitored against the locations fed to ProcessLocation; entries and exits go to the listener.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Plugin.Geofence
{
    /// <summary>
    /// This stub has no Stayed transition, unlike Plugin.Geofence, which can also report that the
    /// device has stayed inside a region.
    /// </summary>
    public enum GeofenceTransition { Entered, Exited }

    public class GeofenceCircularRegion
    {
        /// <summary>
        /// NotifyOnStay and the notification flags are only stored, so this stub reports no stays
        /// and posts no local notifications, unlike Plugin.Geofence, which can show a notification
        /// for a transition when these flags ask for one.
        /// </summary>
        public GeofenceCircularRegion(string id, double centerLatitude, double centerLongitude, double radius,
            bool notifyOnEntry = true, bool notifyOnExit = true, bool notifyOnStay = false, bool showNotification = true,
            bool persistent = true, bool showEntryNotification = true, bool showExitNotification = true, bool showStayNotification = true)
        {
            Id = id; Latitude = centerLatitude; Longitude = centerLongitude; Radius = radius;
            NotifyOnEntry = notifyOnEntry; NotifyOnExit = notifyOnExit; NotifyOnStay = notifyOnStay; ShowNotification = showNotification;
            Persistent = persistent; ShowEntryNotification = showEntryNotification; ShowExitNotification = showExitNotification; ShowStayNotification = showStayNotification;
        }

        public string Id { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Radius { get; set; }
        public bool NotifyOnEntry { get; set; }
        public bool NotifyOnExit { get; set; }
        public bool NotifyOnStay { get; set; }
        public bool ShowNotification { get; set; }
        public bool Persistent { get; set; }
        public bool ShowEntryNotification { get; set; }
        public bool ShowExitNotification { get; set; }
        public bool ShowStayNotification { get; set; }
    }

    public class GeofenceLocation
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class GeofenceResult
    {
        public string RegionId { get; set; }
        public GeofenceTransition Transition { get; set; }
    }

    public interface IGeofenceListener
    {
        void OnAppStarted();
        void OnLocationChanged(GeofenceLocation location);
        void OnMonitoringStarted(string identifier);
        void OnMonitoringStopped();
        void OnRegionStateChanged(GeofenceResult result);
    }

    public interface IGeofence
    {
        bool IsMonitoring { get; }
        void StartMonitoring(IList<GeofenceCircularRegion> regions);
        void StopMonitoringAllRegions();
    }

    public static class CrossGeofence
    {
        static readonly Lazy<GeofenceStandIn> _current = new Lazy<GeofenceStandIn>(() => new GeofenceStandIn());
        public static IGeofence Current => _current.Value;
        public static IGeofenceListener GeofenceListener { get; private set; }

        public static void Initialize<T>() where T : IGeofenceListener, new()
        {
            GeofenceListener = new T();
            GeofenceListener.OnAppStarted();
        }
    }

    public class GeofenceStandIn : IGeofence
    {
        readonly object _lock = new object();
        readonly Dictionary<string, GeofenceCircularRegion> _regions = new Dictionary<string, GeofenceCircularRegion>();
        readonly Dictionary<string, GeofenceResult> _states = new Dictionary<string, GeofenceResult>();
        GeofenceLocation _last;

        public bool IsMonitoring { get { lock (_lock) return _regions.Count > 0; } }

        // A newly added region is judged against the last known location at once, as the OS does on registration.
        public void StartMonitoring(IList<GeofenceCircularRegion> regions)
        {
            lock (_lock) foreach (var r in regions) { _regions[r.Id] = r; _states.Remove(r.Id); }
            foreach (var r in regions) CrossGeofence.GeofenceListener?.OnMonitoringStarted(r.Id);
            if (_last != null) Evaluate(_last, regions);
        }

        public void StopMonitoringAllRegions()
        {
            lock (_lock) { _regions.Clear(); _states.Clear(); }
            CrossGeofence.GeofenceListener?.OnMonitoringStopped();
        }

        // The device's GPS fix: reports each monitored region the fix has entered or left.
        public void ProcessLocation(double latitude, double longitude)
        {
            _last = new GeofenceLocation { Latitude = latitude, Longitude = longitude };
            CrossGeofence.GeofenceListener?.OnLocationChanged(_last);
            List<GeofenceCircularRegion> regions;
            lock (_lock) regions = _regions.Values.ToList();
            Evaluate(_last, regions);
        }

        void Evaluate(GeofenceLocation at, IEnumerable<GeofenceCircularRegion> regions)
        {
            var changes = new List<GeofenceResult>();
            lock (_lock)
            {
                foreach (var r in regions.Where(r => _regions.ContainsKey(r.Id)))
                {
                    bool inside = DistanceMeters(at.Latitude, at.Longitude, r.Latitude, r.Longitude) <= r.Radius;
                    _states.TryGetValue(r.Id, out var state);
                    bool wasInside = state?.Transition == GeofenceTransition.Entered;
                    if (inside == wasInside || (!inside && state == null)) continue;
                    state = state ?? new GeofenceResult { RegionId = r.Id };
                    state.Transition = inside ? GeofenceTransition.Entered : GeofenceTransition.Exited;
                    _states[r.Id] = state;
                    if (inside ? r.NotifyOnEntry : r.NotifyOnExit)
                        changes.Add(new GeofenceResult { RegionId = r.Id, Transition = state.Transition });
                }
            }
            foreach (var c in changes) CrossGeofence.GeofenceListener?.OnRegionStateChanged(c);
        }

        static double DistanceMeters(double lat1, double lon1, double lat2, double lon2)
        {
            double rad(double d) => d * Math.PI / 180;
            var a = Math.Pow(Math.Sin(rad(lat2 - lat1) / 2), 2) + Math.Cos(rad(lat1)) * Math.Cos(rad(lat2)) * Math.Pow(Math.Sin(rad(lon2 - lon1) / 2), 2);
            return 2 * 6371000 * Math.Asin(Math.Sqrt(a));
        }
    }
}
