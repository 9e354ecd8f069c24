// Stand-in for Xamarin.Essentials Preferences/SecureStorage: key-value stores kept in JSON files in the device's data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    internal sealed class KeyValueStore
    {
        internal static readonly KeyValueStore Preferences = new KeyValueStore("preferences.json");
        /// <summary>
        /// Secure storage is a plain JSON file here, written just as preferences are, whereas
        /// Xamarin.Essentials encrypts its values with the platform's keystore or keychain.
        /// </summary>
        internal static readonly KeyValueStore Secure = new KeyValueStore("secure-storage.json");

        readonly string _fileName;
        Dictionary<string, string> _data;

        KeyValueStore(string fileName) => _fileName = fileName;

        string FilePath => Path.Combine(DeviceStandIn.DataFolder, _fileName);

        internal static void ReloadAll()
        {
            lock (Preferences) Preferences._data = null;
            lock (Secure) Secure._data = null;
        }

        Dictionary<string, string> Data
        {
            get
            {
                if (_data == null)
                {
                    var path = FilePath;
                    _data = File.Exists(path)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                        : new Dictionary<string, string>();
                }
                return _data;
            }
        }

        internal bool TryGet(string key, out string value)
        {
            lock (this) return Data.TryGetValue(key ?? "", out value);
        }

        internal void Set(string key, string value)
        {
            lock (this)
            {
                if (value == null) Data.Remove(key ?? "");
                else Data[key ?? ""] = value;
                Save();
            }
        }

        internal bool Remove(string key)
        {
            lock (this)
            {
                var removed = Data.Remove(key ?? "");
                if (removed) Save();
                return removed;
            }
        }

        void Save()
        {
            Directory.CreateDirectory(DeviceStandIn.DataFolder);
            var tmp = FilePath + ".tmp";
            File.WriteAllText(tmp, JsonConvert.SerializeObject(_data, Formatting.Indented));
            File.Move(tmp, FilePath, true);
        }
    }

    public static class Preferences
    {
        delegate bool Parser<T>(string text, out T value);

        static T Read<T>(string key, T defaultValue, Parser<T> parse) =>
            KeyValueStore.Preferences.TryGet(key, out var text) && parse(text, out var value) ? value : defaultValue;

        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static string Get(string key, string defaultValue) =>
            KeyValueStore.Preferences.TryGet(key, out var text) ? text : defaultValue;

        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue, bool.TryParse);

        public static int Get(string key, int defaultValue) =>
            Read(key, defaultValue, (string s, out int v) => int.TryParse(s, NumberStyles.Integer, Inv, out v));

        public static DateTime Get(string key, DateTime defaultValue) =>
            Read(key, defaultValue, (string s, out DateTime v) =>
            {
                var ok = long.TryParse(s, NumberStyles.Integer, Inv, out var binary);
                v = ok ? DateTime.FromBinary(binary) : default;
                return ok;
            });

        public static void Set(string key, string value) => KeyValueStore.Preferences.Set(key, value);
        public static void Set(string key, bool value) => Set(key, value ? "true" : "false");
        public static void Set(string key, int value) => Set(key, value.ToString(Inv));
        public static void Set(string key, DateTime value) => Set(key, value.ToBinary().ToString(Inv));

        public static void Remove(string key) => KeyValueStore.Preferences.Remove(key);
    }
}
