using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Talsafen.Api
{
	/// <summary>
	/// Reply of one loyalty call: {"status":..,"message":..,"data":..} plus the call-specific fields
	/// beside data. Succeeded needs status 0 and no transport exception; a reply without a status
	/// keeps StatusWasNotSet and so fails.
	/// </summary>
	public class KickbackResponse<T>
	{
		[JsonProperty("status")]
		public KickbackStatusCode StatusCode { get; set; } = KickbackStatusCode.StatusWasNotSet;

		[JsonProperty("message")]
		public string Message { get; set; }

		[JsonProperty("data")]
		public T Data { get; set; }

		/// <summary>
		/// Set when the call never got a readable reply (no network, timeout, bad JSON).
		/// </summary>
		[JsonIgnore]
		public Exception HttpException { get; set; }

		[JsonIgnore]
		public bool Succeeded => HttpException == null && StatusCode == KickbackStatusCode.Success;

		[JsonProperty("cardnumber")]
		public string CardNumber { get; set; }

		[JsonProperty("isValid")]
		public bool IsValid { get; set; }

		[JsonProperty("activationCode")]
		public string ActivationCode { get; set; }

		[JsonProperty("specialOffers")]
		public Dictionary<string, string> SpecialOffers { get; set; }

		public KickbackResponse() { }
	}

	/// <summary>
	/// Reply of Login; Token is the bearer token for later calls.
	/// </summary>
	public class JwtLoginResponse : KickbackResponse<object>
	{
		[JsonIgnore]
		public int Status => (int)StatusCode;

		[JsonProperty("token")]
		public string Token { get; set; }
	}
}
