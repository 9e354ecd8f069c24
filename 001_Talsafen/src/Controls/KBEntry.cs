/*
 * Entry carrying the four border values (colour, corner radius, width and padding) through
 * IBorderedElement. It uses the same BindableProperty objects as the other bordered controls, and
 * its accessors only read and write the stored values.
 */
using Xamarin.Forms;

namespace Talsafen.Controls
{
    /// <summary>
    /// Entry with a rounded border; the Android renderer draws it from these properties.
    /// </summary>
    public class KBEntry : Entry, IBorderedElement
    {
        /// <summary>
        /// These are aliases rather than new properties, so a style or binding that targets
        /// BorderedElement's property applies to this type as well.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BorderedElement.BorderColorProperty;
        public static readonly BindableProperty CornerRadiusProperty = BorderedElement.CornerRadiusProperty;
        public static readonly BindableProperty BorderWidthProperty = BorderedElement.BorderWidthProperty;
        public static readonly BindableProperty PaddingProperty = BorderedElement.PaddingProperty;

        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public float BorderWidth { get => (float)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    }
}
