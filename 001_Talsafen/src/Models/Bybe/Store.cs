/*
 * Holds only a store's retailer identifier. The explicit name matches what the snake_case strategy
 * would produce.
 */
using Newtonsoft.Json;

namespace Talsafen.Models.Bybe
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class Store
    {
        [JsonProperty("retailer_identifier")]
        public string RetailerIdentifier { get; set; }
    }
}
