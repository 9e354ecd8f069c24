/*
 * An id and name pair used for a product's type, subtype and package type.
 */
using Newtonsoft.Json;

namespace Talsafen.Models.Bybe
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class ProductType
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
