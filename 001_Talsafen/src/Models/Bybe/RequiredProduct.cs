/*
 * Pairs a required quantity with a single Product and a list of shorter Products records, read
 * from snake_case JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Talsafen.Models.Bybe
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class RequiredProduct
    {
        public int Quantity { get; set; }
        public Product Product { get; set; }
        public List<Products> Products { get; set; }
    }
}
