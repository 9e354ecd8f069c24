/*
 * A shorter product record with retailer identifier, name, image, type and UPCs, listed inside
 * RequiredProduct and read from snake_case JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Talsafen.Models.Bybe
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class Products
    {
        public string RetailerIdentifier { get; set; }
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        public ProductType ProductType { get; set; }
        public List<string> Upcs { get; set; }
    }
}
