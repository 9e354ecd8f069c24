/*
 * Parameter names for Talrizo requests: a subscription key, access token, brand, lat and lon
 * coordinates, color and loyalty id.
 */
namespace Talsafen.Helpers
{
    public static class TalrizoApiParameter
    {
        public const string SUBSCRIPTION_KEY = "subscription-key";
        public const string ACCESS_TOKEN = "access-token";
        public const string BRAND = "brand";
        public const string LATITUDE = "lat";
        public const string LONGITUDE = "lon";
        public const string COLOR = "color";
        public const string LOYALTY_ID = "loyalty_id";
    }
}
