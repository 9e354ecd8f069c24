/*
 * JSON model for a latitude and longitude pair, read from the "lat" and "long" keys.
 */
using Newtonsoft.Json;


namespace Talsafen.Models
{
    public class OfferGps
    {
        [JsonProperty("lat")]
        public double Latitude { get; set; }

        [JsonProperty("long")]
        public double Longitude { get; set; }
    }
}
