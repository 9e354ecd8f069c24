/*
 * Declares shared bindable properties for bordered controls, each registered with IBorderedElement
 * as its declaring type and with its own default: a silver border, zero corner radius, a width of
 * one, a red error colour and padding of 10. Controls can point at these static fields instead of
 * creating their own.
 */
using Xamarin.Forms;

namespace Talsafen.Controls
{
    // ############################################################
    public static class BorderedElement
    {
        // ######################################################
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create ("BorderColor", typeof (Color), typeof (IBorderedElement), Color.Silver);
        /// <summary>
        /// The default is written as 0f, not 0, because a default value must match the declared
        /// float type.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create ("CornerRadius", typeof (float), typeof (IBorderedElement), 0f);
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create ("BorderWidth", typeof (float), typeof (IBorderedElement), 1f);
        public static readonly BindableProperty ErrorColorProperty = BindableProperty.Create ("ErrorColor", typeof (Color), typeof (IBorderedElement), Color.Red);
        /// <summary>
        /// A single-value Thickness applies 10 to the left, top, right and bottom alike.
        /// </summary>
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create ("Padding", typeof (Thickness), typeof (IBorderedElement), new Thickness (10));
    } // End of the class
    // ############################################################
}
