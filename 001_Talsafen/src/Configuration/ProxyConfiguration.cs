namespace Talsafen.Configuration
{
	/// <summary>
	/// An HTTP proxy to send the API calls through; no Host means none.
	/// </summary>
	public class ProxyConfiguration
	{
		public string Host { get; set; }
		public int Port { get; set; } = 8080;
		public bool BypassOnLocal { get; set; } = true;
	}

	/// <summary>
	/// Credentials for the proxy.
	/// </summary>
	public class ProxyCredentials
	{
		public string Username { get; set; }
		public string Password { get; set; }
		public string Domain { get; set; }
	}
}
