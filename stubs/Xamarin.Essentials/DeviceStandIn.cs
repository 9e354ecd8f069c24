// Stand-in for Xamarin.Essentials' device side: the console phone's controls (main loop, network, GPS fix, data folder, opened URIs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

namespace Xamarin.Essentials
{
    public static class DeviceStandIn
    {
        static string _dataFolder;
        static Location _fix;
        static readonly object _gate = new object();

        public static SynchronizationContext MainContext { get; set; }

        public static NetworkAccess Network { get; set; } = NetworkAccess.Internet;

        // The phone's connection: with no network, every request the app sends is refused on connecting.
        static DeviceStandIn() => HttpClient.DefaultProxy = new NoNetwork();

        sealed class NoNetwork : IWebProxy
        {
            // A loopback port held without listening: connecting there is refused.
            static readonly Socket _closed = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            static readonly Uri _nowhere = Bind();
            static Uri Bind() { _closed.Bind(new IPEndPoint(IPAddress.Loopback, 0)); return new Uri("http://" + _closed.LocalEndPoint); }
            public ICredentials Credentials { get; set; }
            public Uri GetProxy(Uri destination) => _nowhere;
            public bool IsBypassed(Uri host) => Network != NetworkAccess.None;
        }

        public static string DataFolder
        {
            get
            {
                if (_dataFolder == null)
                {
                    var env = Environment.GetEnvironmentVariable("TALSAFEN_DATA");
                    _dataFolder = string.IsNullOrWhiteSpace(env) ? Path.Combine(Directory.GetCurrentDirectory(), ".device-data") : env;
                }
                return _dataFolder;
            }
            set { _dataFolder = value; KeyValueStore.ReloadAll(); }
        }

        public static List<string> OpenedUris { get; } = new List<string>();

        public static void SetLocation(double lat, double lon)
        {
            lock (_gate) _fix = new Location(lat, lon);
        }

        internal static Location CurrentFix
        {
            get
            {
                lock (_gate)
                {
                    _fix ??= FirstFix();
                    return new Location(_fix.Latitude, _fix.Longitude);
                }
            }
        }

        static Location FirstFix()
        {
            var parts = (Environment.GetEnvironmentVariable("TALSAFEN_LOCATION") ?? "").Split(',');
            if (parts.Length == 2
                && double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                && double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var lon))
                return new Location(lat, lon);
            var home = Gazetteer.Places[0];
            return new Location(home.Lat, home.Lon);
        }

        internal static bool Open(string uri)
        {
            if (!Uri.TryCreate(uri, UriKind.Absolute, out _)) return false;
            lock (OpenedUris) OpenedUris.Add(uri);
            return true;
        }
    }
}
