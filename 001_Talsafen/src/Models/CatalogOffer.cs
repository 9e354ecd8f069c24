using Newtonsoft.Json;

namespace Talsafen.Models
{
	/// <summary>
	/// A reward in the points catalog.
	/// </summary>
	public class CatalogOffer : OfferBase
	{
		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("product_image")]
		public string ProductImage { get; set; }

		/// <summary>
		/// Text, since callers append a label to it.
		/// </summary>
		[JsonProperty("points_to_add")]
		public string PointsToAdd { get; set; }

		[JsonIgnore]
		public double CatalogNameHeight => 40;
	}
}
