// Stand-in for Xamarin.Essentials.Interfaces: injectable interfaces and implementations that share the statics' behaviour.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials.Interfaces
{
    public interface IPreferences
    {
        string Get(string key, string defaultValue);
        bool Get(string key, bool defaultValue);
        DateTime Get(string key, DateTime defaultValue);
        void Set(string key, string value);
        void Set(string key, bool value);
        void Set(string key, DateTime value);
        void Remove(string key);
    }

    public interface ISecureStorage
    {
        Task<string> GetAsync(string key);
        Task SetAsync(string key, string value);
    }

    /// <summary>
    /// Declares no members in this stub, while the library's IPermissions has the methods for
    /// checking and requesting permissions.
    /// </summary>
    public interface IPermissions { }

    public interface IGeolocation
    {
        Task<Location> GetLocationAsync(GeolocationRequest request);
    }

    public interface IGeocoding
    {
        Task<IEnumerable<Location>> GetLocationsAsync(string address);
    }
}

namespace Xamarin.Essentials.Implementation
{
    using Xamarin.Essentials.Interfaces;

    public class PreferencesImplementation : IPreferences
    {
        public string Get(string key, string defaultValue) => Preferences.Get(key, defaultValue);
        public bool Get(string key, bool defaultValue) => Preferences.Get(key, defaultValue);
        public DateTime Get(string key, DateTime defaultValue) => Preferences.Get(key, defaultValue);
        public void Set(string key, string value) => Preferences.Set(key, value);
        public void Set(string key, bool value) => Preferences.Set(key, value);
        public void Set(string key, DateTime value) => Preferences.Set(key, value);
        public void Remove(string key) => Preferences.Remove(key);
    }

    public class SecureStorageImplementation : ISecureStorage
    {
        public Task<string> GetAsync(string key) =>
            Task.FromResult(KeyValueStore.Secure.TryGet(key, out var value) ? value : null);

        public Task SetAsync(string key, string value)
        {
            KeyValueStore.Secure.Set(key, value);
            return Task.CompletedTask;
        }
    }

    public class PermissionsImplementation : IPermissions { }

    public class GeolocationImplementation : IGeolocation
    {
        public Task<Location> GetLocationAsync(GeolocationRequest request) => Task.FromResult(DeviceStandIn.CurrentFix);
    }

    public class GeocodingImplementation : IGeocoding
    {
        public Task<IEnumerable<Location>> GetLocationsAsync(string address) => Task.FromResult(Gazetteer.Find(address));
    }
}
