using Newtonsoft.Json;

namespace Talsafen.Models
{
	/// <summary>
	/// One banner of the featured promotion.
	/// </summary>
	public class PromoBanner
	{
		[JsonProperty("image_url")]
		public string ImageUrl { get; set; }

		[JsonProperty("destination_url")]
		public string DestinationUrl { get; set; }
	}
}
