/*
 * Declares focus handling: a NextFocus view, a HasFocus query, and methods to set and transfer
 * focus.
 */
using Xamarin.Forms;

namespace Talsafen.Controls
{
	public interface IFocusable
	{
		View NextFocus {get;set;}
		bool SetFocus();
		bool HasFocus {get;}
		bool TransferFocus();
	}
}
