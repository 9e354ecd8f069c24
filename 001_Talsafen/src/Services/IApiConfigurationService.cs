/*
 * Declares one setup step that configures API settings on a given INetworkManager.
 */
using Talsafen.Configuration;

namespace Talsafen.Services
{
	public interface IApiConfigurationService
	{
		void SetupApiConfigurations(INetworkManager networkManager);
	}
}
