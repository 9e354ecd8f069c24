/*
 * Maps one store location from snake_case server JSON, so SiteId reads "site_id" and PostalCode
 * reads "postal_code"; Distance, FullAddress and AmenitiesVisible are local-only and never
 * serialized.
 */
using Newtonsoft.Json;

namespace Talsafen.Models
{
	/// <summary>
	/// A store location as the loyalty server sends it, in offers and in location searches.
	/// </summary>
	[JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
	public class OfferLocation : ILocation
	{
		public string SiteId { get; set; }
		public string CustomerId { get; set; }
		public string StoreNumber { get; set; }
		public string Name { get; set; }
		public string Address { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string PostalCode { get; set; }
		public string Phone { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public bool? CanOpenLocation { get; set; }
		public int StudentCount { get; set; }
		public bool Amenities { get; set; }

		[JsonIgnore]
		public double Distance { get; set; }

		string _fullAddress;
		[JsonIgnore]
		public string FullAddress
		{
			// Unless a value was assigned, builds two lines: Address, then "City, State
			// PostalCode"; null fields print as empty text, and assigning null brings the built
			// text back.
			get => _fullAddress ?? $"{Address}\n{City}, {State} {PostalCode}";
			set => _fullAddress = value;
		}

		[JsonIgnore]
		public bool AmenitiesVisible => Amenities;
	}
}
