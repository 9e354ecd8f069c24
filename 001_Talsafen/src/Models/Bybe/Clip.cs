using System;
using Newtonsoft.Json;

namespace Talsafen.Models.Bybe
{
	/// <summary>
	/// A clipped Bybe offer, as the clips endpoint returns it.
	/// </summary>
	[JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
	public class Clip
	{
		public int Id { get; set; }
		public int OfferId { get; set; }
		public string TransactionId { get; set; }
		public string LoyaltyId { get; set; }
		public DateTime CreatedAt { get; set; }
	}
}
