/*
 * Declares the border color, corner radius, border width and padding of a bordered Xamarin.Forms
 * control.
 */
using Xamarin.Forms;

namespace Talsafen.Controls
{
	internal interface IBorderedElement
	{
		Color BorderColor {get;set;}
		float CornerRadius {get;set;}
		float BorderWidth {get;set;}
		Thickness Padding { get; set; }
	}
}
