using System.Collections.Generic;
using Newtonsoft.Json;
using Talsafen.Helpers;
using Talsafen.Models;

namespace Talsafen.Api
{
	/// <summary>
	/// data of card_from_phone.
	/// </summary>
	public class CardFromPhoneResponse
	{
		[JsonProperty("cardnumber")]
		public string CardNumber { get; set; }
	}

	/// <summary>
	/// data of getbalance; text, parsed by the caller.
	/// </summary>
	public class GetBalanceResponse
	{
		[JsonProperty(ApiField.BALANCE)]
		public string Balance { get; set; }
	}

	/// <summary>
	/// Reply of getlocationsinbox: {"status":0,"d":{"results":[..]}}.
	/// </summary>
	public class GetLocationsInBoxResponse : KickbackResponse<object>
	{
		[JsonProperty("d")]
		public LocationResults D { get; set; }

		public class LocationResults
		{
			[JsonProperty("results")]
			List<OfferLocation> results;

			[JsonIgnore]
			public IEnumerable<ILocation> Results => results;
		}
	}

	/// <summary>
	/// Reply of get_locations_for_offer_inbox: the locations are in data.
	/// </summary>
	public class GetLocationsForOffersResponse : KickbackResponse<List<OfferLocation>>
	{
	}

	/// <summary>
	/// Reply of GetEnrollmentConfig: the custom enrollment fields beside data.
	/// </summary>
	public class GetEnrollmentConfigResponse : KickbackResponse<object>
	{
		[JsonProperty("fields")]
		public List<EnrollmentField<string>> Fields { get; set; }
	}

	/// <summary>
	/// Reply of get_featured_promotion. Its status uses Enums.ReturnType (Nominal = a promotion
	/// is there), not KickbackStatusCode.
	/// </summary>
	public class GetFeaturedPromotionResponse
	{
		[JsonProperty("status")]
		public Enums.ReturnType StatusCode { get; set; } = Enums.ReturnType.Error;

		[JsonProperty("message")]
		public string Message { get; set; }

		[JsonProperty("destination_url")]
		public string DestinationUrl { get; set; }

		[JsonProperty("image_url")]
		public string ImageUrl { get; set; }

		[JsonProperty("mobile_banners")]
		public List<PromoBanner> MobileBanners { get; set; }
	}
}
