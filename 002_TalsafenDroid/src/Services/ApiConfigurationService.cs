/*
 * Builds the default API configuration from the app's resource settings, namely the credentials,
 * base URI and program name, and adds it to the network manager under the key "default".
 */
using Talsafen.Configuration;
using Talsafen.Models;
using Talsafen.Services;

namespace Talsafen.Droid.Services
{
    public class ApiConfigurationService : IApiConfigurationService
    {
        public void SetupApiConfigurations(INetworkManager networkManager)
        {
            // The Android-specific credential settings are the ones read here.
            var username = Resx.Settings.KickbackApiNameAndroid;
            var password = Resx.Settings.KickbackApiPasswordAndroid;
            var apiBase = Resx.Settings.ApiBase;
            var program = Resx.Settings.ProgramName;

            var kickbackApiConfiguration = new ApiConfiguration { Username = username, Password = password, ApiUriBase = apiBase, Program = program };

            networkManager.AddApiConfiguration(kickbackApiConfiguration, "default");
        }
    }
}
