// Stand-in for Xamarin.Essentials location types (Location, GeolocationRequest, Permissions) and a small gazetteer for geocoding.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public enum DistanceUnits { Kilometers, Miles }

    public enum GeolocationAccuracy { Default }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }
        public TimeSpan Timeout { get; set; }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public double CalculateDistance(double latitude, double longitude, DistanceUnits units)
        {
            const double rad = Math.PI / 180;
            double dLat = (latitude - Latitude) * rad, dLon = (longitude - Longitude) * rad;
            double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(Latitude * rad) * Math.Cos(latitude * rad) * Math.Pow(Math.Sin(dLon / 2), 2);
            double radius = units == DistanceUnits.Miles ? 3958.8 : 6371.0;
            return 2 * radius * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }

        public override string ToString() => $"Latitude: {Latitude}, Longitude: {Longitude}";
    }

    internal sealed class Place
    {
        public string City { get; set; }
        public string Zip { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
    }

    internal static class Gazetteer
    {
        static List<Place> _places;

        internal static List<Place> Places => _places ??= Load();

        static List<Place> Load()
        {
            foreach (var dir in new[] { AppContext.BaseDirectory, Path.GetDirectoryName(typeof(Gazetteer).Assembly.Location) })
            {
                var path = Path.Combine(dir ?? "", "gazetteer.json");
                if (File.Exists(path)) return JsonConvert.DeserializeObject<List<Place>>(File.ReadAllText(path));
            }
            throw new FileNotFoundException("gazetteer.json not found next to Xamarin.Essentials.dll");
        }

        internal static IEnumerable<Location> Find(string address)
        {
            if (string.IsNullOrWhiteSpace(address)) return Enumerable.Empty<Location>();
            var byZip = Places.Where(p => address.Contains(p.Zip, StringComparison.OrdinalIgnoreCase));
            var byCity = Places.Where(p => address.Contains(p.City, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(p => p.City.Length);
            return byZip.Concat(byCity).Distinct().Select(p => new Location(p.Lat, p.Lon)).ToList();
        }
    }

    /// <summary>
    /// This stub lacks Unknown and Denied, which Xamarin.Essentials defines as 0 and 1.
    /// </summary>
    public enum PermissionStatus { Disabled = 2, Granted = 3, Restricted = 4 }

    public static class Permissions
    {
        public abstract class BasePermission
        {
            /// <summary>
            /// In this stub every permission always reports Granted without asking. In
            /// Xamarin.Essentials, CheckStatusAsync reads the platform's permission state and
            /// RequestAsync can prompt the user and return Denied.
            /// </summary>
            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);
            public virtual Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);
        }

        public class LocationWhenInUse : BasePermission { }

        public class LocationAlways : BasePermission { }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message = null) : base(message) { }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException(string message = null) : base(message) { }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message = null) : base(message) { }
    }
}
