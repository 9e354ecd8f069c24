/*
 * Holds proxy settings and credentials, plus API configurations added under string keys.
 * SelectApiConfigurationKey is a delegate that yields a key, and ApiConfiguration exposes one
 * configuration read-only.
 */
using System;
using System.Net;
using Talsafen.Api;
using Talsafen.Models;

namespace Talsafen.Configuration
{
	public interface INetworkManager
	{
		ProxyConfiguration ProxyConfiguration { get; set; }
		ProxyCredentials ProxyCredentials { get; set; }
		Func<string> SelectApiConfigurationKey {get;set;}

		NetworkCredential GetCredentials();
		KickbackProxy GetProxy();

		ApiConfiguration ApiConfiguration { get; }

		/// <summary>
		/// When no key is given, the configuration is stored under "default", the same text as
		/// AppConstant.DEFAULT_API.
		/// </summary>
		void AddApiConfiguration(ApiConfiguration ac, string key = "default");

	}
}
