/*
 * Exception categories: None is zero, and the rest are numbered upward from one in declaration
 * order.
 */
namespace Talsafen.Exceptions
{
	public enum ExceptionType
	{
		None = 0,
		InvalidEventForState,
		InvalidSettings,
		InvalidCodeFlow,
		CaughtExeption,
		DiplayedToUser
	}
}
