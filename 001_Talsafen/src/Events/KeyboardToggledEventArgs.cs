/*
 * Carries whether the on-screen keyboard is displayed, along with its height, to handlers of
 * keyboard toggle events.
 */
using System;

namespace Talsafen.Events
{
	public class KeyboardToggledEventArgs : EventArgs
	{
		public bool   IsDisplayed    { get; set; }
		public double KeyboardHeight { get; set; }


		public KeyboardToggledEventArgs(bool isDisplayed, double keyboardHeight)
		{
			IsDisplayed    = isDisplayed;
			KeyboardHeight = keyboardHeight;
		}
	}
}
