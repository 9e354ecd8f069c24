/*
 * Describes a product read from snake_case JSON: its price, origin, packaging and the UPC codes
 * that identify it. ProductType is reused for the type, subtype and package type, each an id and
 * name pair.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Talsafen.Models.Bybe
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class Product
    {
        public int Id { get; set; }
        public string RetailerIdentifier { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Price is held in whole cents, e.g. 1299 is 12.99 in the currency named by PriceCurrency.
        /// </summary>
        public int PriceCents { get; set; }
        public string PriceCurrency { get; set; }
        public string Description { get; set; }
        public string OriginCountry { get; set; }
        public string OriginLocale { get; set; }
        public List<string> Upcs { get; set; }
        public string ImageUrl { get; set; }
        public Manufacturer Manufacturer { get; set; }
        public ProductType ProductType { get; set; }
        public ProductType ProductSubtype { get; set; }
        public ProductType ProductPackageType { get; set; }
        public int PackageUnitQuantity { get; set; }
        /// <summary>
        /// Volume of one unit, read together with PackageUnitVolumeUnit.
        /// </summary>
        public double PackageUnitVolume { get; set; }
        public string PackageUnitVolumeUnit { get; set; }
    }
}
