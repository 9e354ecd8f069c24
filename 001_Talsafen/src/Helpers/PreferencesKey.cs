/*
 * Preference key strings for tutorial, profile, reminder, map, phone verification and offer filter
 * state.
 */
namespace Talsafen.Helpers {
	public static class PreferencesKey {
		public const string TUTORIAL_SHOWN = "tutorialShown";
		public const string PROFILE_COMPLETED = "profileCompleted";
		public const string REMINDERS_START_DATE = "remindersStartDate";
		public const string LAST_REMINDER_INCREMENT_INDEX = "lastReminderIncrementIndex";
		/// <summary>
		/// nameof yields "LAST_REMINDER_NOTIFY_OFFERS", an uppercase key unlike its camelCase
		/// neighbours.
		/// </summary>
		public const string LAST_REMINDER_NOTIFY_OFFERS = nameof(LAST_REMINDER_NOTIFY_OFFERS);
		/// <summary>
		/// The stored key is "CardForNotifyNearbyOffers", longer than the constant name.
		/// </summary>
		public const string CARD_FOR_NOTIFY_OFFERS = "CardForNotifyNearbyOffers";
		public const string LAST_MAP_REGION = "LastMapRegion";
		public const string LAST_PHONE_VERIFY_DISMISSED_AT = "lastPhoneVerifyDismissedAt";
    	public const string RESTRICTED_OFFERS_FILTER = "RestrictedOffersFilter";
    	public const string SELECTED_RADIUS = "SelectedRadius";
		
	}
}
