// Stand-in for Xamarin.Essentials device statics (Connectivity, AppInfo, Launcher, PhoneDialer, Clipboard, DeviceDisplay), backed by DeviceStandIn.
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { None = 1, Internet = 4 }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => DeviceStandIn.Network;
    }

    public static class AppInfo
    {
        static AssemblyName App => (Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly).GetName();

        public static string Name => App.Name;
        public static Version Version => App.Version;
        public static void ShowSettingsUI() => DeviceStandIn.Open("app-settings:" + Name);
    }

    public static class Launcher
    {
        public static Task<bool> TryOpenAsync(string uri) => Task.FromResult(DeviceStandIn.Open(uri));
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number)) throw new ArgumentNullException(nameof(number));
            DeviceStandIn.Open("tel:" + number.Trim());
        }
    }

    public static class Clipboard
    {
        static string _text;

        public static Task SetTextAsync(string text)
        {
            _text = text;
            return Task.CompletedTask;
        }
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double density)
        {
            Width = width;
            Density = density;
        }

        public double Width { get; }
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>
        /// In this stub the display is always 1080 wide at density 3. Xamarin.Essentials reports
        /// the real screen of the device instead.
        /// </summary>
        public static DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(1080, 3);
    }
}
