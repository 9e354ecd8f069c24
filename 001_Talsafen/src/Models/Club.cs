/*
 * JSON shape of a punch club, read with snake_case names (for example, club_image_url maps to
 * ClubImageUrl), plus a computed ShowImage.
 */
using Newtonsoft.Json;

namespace Talsafen.Models
{
	/// <summary>
	/// A punch club and the member's progress in it.
	/// </summary>
	[JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
	public class Club
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string Details { get; set; }
		public string ClubImageUrl { get; set; }
		public string Punches { get; set; }
		public string LocationName { get; set; }
		public int NumberToGet { get; set; }
		public int CurrentPunches { get; set; }

		/// <summary>
		/// Not serialized. It is false for a null, empty or whitespace-only URL.
		/// </summary>
		[JsonIgnore]
		public bool ShowImage => !string.IsNullOrWhiteSpace(ClubImageUrl);
	}
}
