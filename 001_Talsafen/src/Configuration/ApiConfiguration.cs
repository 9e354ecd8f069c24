namespace Talsafen.Configuration
{
	/// <summary>
	/// One loyalty endpoint: its base URL and the app's credentials and program there.
	/// </summary>
	public class ApiConfiguration
	{
		public string Username { get; set; }
		public string Password { get; set; }
		public string ApiUriBase { get; set; }
		public string Program { get; set; }
	}
}
