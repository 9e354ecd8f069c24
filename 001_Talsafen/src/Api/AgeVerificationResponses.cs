using Newtonsoft.Json;

namespace Talsafen.Api
{
	/// <summary>
	/// status/{uuid} reply: "accepted", "denied", "photo_id", "phone_validation", ...
	/// </summary>
	public class AgeVerificationStatus
	{
		[JsonProperty("status")]
		public string Status { get; set; }
	}

	/// <summary>
	/// create reply: the verification's uuid and its first status.
	/// </summary>
	public class CreateVerificationResponse
	{
		[JsonProperty("uuid")]
		public string Uuid { get; set; }

		[JsonProperty("status")]
		public string Status { get; set; }
	}

	/// <summary>
	/// Body of a non-2xx reply: {"error":{"code":..,"message":..}}.
	/// </summary>
	public class AgeVerificationErrorResponse
	{
		[JsonProperty("error")]
		public AgeVerificationError Error { get; set; }

		public class AgeVerificationError
		{
			[JsonProperty("code")]
			public string Code { get; set; }

			[JsonProperty("message")]
			public string Message { get; set; }
		}
	}
}
