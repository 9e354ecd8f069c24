/*
 * Holds one redemption from snake_case JSON. OfferId and PurchaseId refer to the related offer and
 * purchase, and CreatedAt and UpdatedAt hold its timestamps.
 */
using System;
using Newtonsoft.Json;

namespace Talsafen.Models.Bybe
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class Redemption
    {
        public int Id { get; set; }
        public string Status { get; set; }
        public int PurchaseId { get; set; }
        public int OfferId { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
        public int PayoutGroupId { get; set; }
        public int ConsumerBalanceId { get; set; }
    }
}
