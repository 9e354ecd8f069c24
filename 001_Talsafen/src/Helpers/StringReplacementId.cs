/*
 * Placeholder names for string substitution: three plain uppercase words, and four
 * percent-prefixed two-letter codes for phone, mobile, card and tokenized card.
 */
namespace Talsafen.Helpers {
	public static class StringReplacementId {
		public const string PROGRAM = "PROGRAM";
		public const string CARD_NUMBER = "CARD_NUMBER";
		public const string PLATFORM = "PLATFORM";
		public const string PHONE_REPLACE = "%PO";
		public const string MOBILE_REPLACE = "%MO";
		public const string CARD_REPLACE = "%UC";
		public const string TOKENIZED_CARD_REPLACE = "%TK";
	}
}
