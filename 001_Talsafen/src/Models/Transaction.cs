/*
 * Holds one points history entry read from snake_case server JSON; subclasses supply only the sign
 * and color of the points, and the display members below are never serialized.
 */
using System;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Talsafen.Models
{
	/// <summary>
	/// Shared body of the history entries (Issue, Redemption).
	/// </summary>
	[JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
	public abstract class Transaction : ITransaction
	{
		/// <summary>
		/// Named outright because the naming strategy would otherwise turn CardNumber into
		/// "card_number" and DateTime into "date_time".
		/// </summary>
		[JsonProperty("cardnumber")]
		public string CardNumber { get; set; }
		public string Name { get; set; }
		[JsonProperty("datetime")]
		public DateTime DateTime { get; set; }
		public string Quantity { get; set; }
		public string Points { get; set; }
		public string Address { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string Zip { get; set; }
		public string Country { get; set; }
		public string Phone { get; set; }

		/// <summary>
		/// The '/' and "tt" in these patterns come from the current culture, so a device culture
		/// change alters the date separator and the AM/PM text.
		/// </summary>
		[JsonIgnore] public string Date => DateTime.ToString("MM/dd/yyyy");
		[JsonIgnore] public string Time => DateTime.ToString("h:mm tt");
		[JsonIgnore] public abstract string PointsLabel { get; }
		[JsonIgnore] public abstract Color PointsColor { get; }
	}
}
