/*
 * Routes every request through one HTTP proxy at the configured host and port, except loopback
 * destinations when BypassOnLocal is set, which go direct.
 */
using System;
using System.Net;

namespace Talsafen.Configuration
{
	/// <summary>
	/// The proxy the API calls use, built from ProxyConfiguration.
	/// </summary>
	public class KickbackProxy : IWebProxy
	{
		readonly Uri _proxyUri;
		readonly bool _bypassOnLocal;

		public KickbackProxy(ProxyConfiguration configuration, ICredentials credentials = null)
		{
			_proxyUri = new UriBuilder("http", configuration.Host, configuration.Port).Uri;
			_bypassOnLocal = configuration.BypassOnLocal;
			Credentials = credentials;
		}

		public ICredentials Credentials { get; set; }

		public Uri GetProxy(Uri destination) => IsBypassed(destination) ? destination : _proxyUri;

		/// <summary>
		/// Only loopback hosts are bypassed; other local-network addresses still use the proxy.
		/// </summary>
		public bool IsBypassed(Uri host) => _bypassOnLocal && host.IsLoopback;
	}
}
