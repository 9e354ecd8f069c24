/*
 * Holds the API configurations by key and returns the one the key selector names at each read, so
 * changing SelectApiConfigurationKey retargets later calls. It also builds the proxy, with
 * credentials, whenever a proxy host is set.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Talsafen.Helpers;
using Talsafen.Services;

namespace Talsafen.Configuration
{
	/// <summary>
	/// Keeps the named API configurations (filled by the platform's IApiConfigurationService) and
	/// the optional proxy.
	/// </summary>
	public class NetworkManager : INetworkManager
	{
		readonly Dictionary<string, ApiConfiguration> _configurations = new Dictionary<string, ApiConfiguration>();

		public NetworkManager(IApiConfigurationService apiConfigurationService = null)
		{
			apiConfigurationService?.SetupApiConfigurations(this);
		}

		public ProxyConfiguration ProxyConfiguration { get; set; }
		public ProxyCredentials ProxyCredentials { get; set; }
		public Func<string> SelectApiConfigurationKey { get; set; } = () => AppConstant.DEFAULT_API;

		public ApiConfiguration ApiConfiguration
		{
			get
			{
				// A null selector or null key falls back to the default key; an unregistered key
				// throws rather than returning null.
				var key = SelectApiConfigurationKey?.Invoke() ?? AppConstant.DEFAULT_API;
				if (_configurations.TryGetValue(key, out var configuration))
					return configuration;
				throw new InvalidOperationException("No API configuration registered under \"" + key + "\"");
			}
		}

		public void AddApiConfiguration(ApiConfiguration ac, string key = AppConstant.DEFAULT_API)
		{
			// Registering again under an existing key replaces that configuration; a null key
			// means the default one.
			_configurations[key ?? AppConstant.DEFAULT_API] = ac ?? throw new ArgumentNullException(nameof(ac));
		}

		public NetworkCredential GetCredentials()
		{
			var c = ProxyCredentials;
			// No username means no credentials at all; the domain is passed only when present.
			if (c == null || string.IsNullOrEmpty(c.Username))
				return null;
			return string.IsNullOrEmpty(c.Domain) ? new NetworkCredential(c.Username, c.Password) : new NetworkCredential(c.Username, c.Password, c.Domain);
		}

		public KickbackProxy GetProxy()
		{
			if (string.IsNullOrWhiteSpace(ProxyConfiguration?.Host))
				return null;
			return new KickbackProxy(ProxyConfiguration, GetCredentials());
		}
	}
}
