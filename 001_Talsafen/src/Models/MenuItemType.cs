/*
 * Menu entries in order, from Home at zero through Profile at five.
 */
namespace Talsafen.Models
{
	public enum MenuItemType
	{
		Home,
		About,
		Contact,
		Terms,
		TransactionHistory,
		Profile
	}
}
