/*
 * Holds manufacturer data from snake_case JSON, so LogoImageurl reads the key logo_imageurl.
 */
using Newtonsoft.Json;

namespace Talsafen.Models.Bybe
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class Manufacturer
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string LogoImageurl { get; set; }
    }
}
