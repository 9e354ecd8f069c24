/*
 * Storage key names, each equal to its own identifier through nameof, so renaming a member also
 * changes the key string it yields. The keys cover a token, a Firebase token, the card number,
 * mobile, names, a password and a registered card.
 */
namespace Talsafen.Helpers {
	public static class StorageId {
		public const string Token = nameof(Token);
		public const string FirebaseToken = nameof(FirebaseToken);
		public const string CardNumber = nameof(CardNumber);
		public const string Mobile = nameof(Mobile);
		public const string FirstName = nameof(FirstName);
		public const string LastName = nameof(LastName);
		public const string Password = nameof(Password);
		public const string RegisteredCard = nameof(RegisteredCard);
	}
}
