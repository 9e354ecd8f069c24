/*
 * Key names for stored preferences: restricted offer filter, selected radius.
 */
namespace Talsafen.Helpers
{
    public static class PrefName
    {
        public const string RESTRICTED_OFFERS_FILTER = "RestrictedOffersFilter";
        public const string SELECTED_RADIUS = "SelectedRadius";
    }
} 
