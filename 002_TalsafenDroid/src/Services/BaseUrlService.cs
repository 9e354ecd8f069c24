/*
 * Supplies the file URL of the APK's assets folder as the base URL.
 */
using Talsafen.Services;

namespace Talsafen.Droid.Services
{
    public class BaseUrlService : IBaseUrlService
    {
        public string BaseUrl => "file:///android_asset/";
    }
}
