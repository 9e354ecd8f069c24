/*
 * Picker with the shared border properties plus two of its own, Image and ImageTintColor. All of
 * them are plain stored bindable values, with no logic in this type.
 */
using Xamarin.Forms;

namespace Talsafen.Controls
{
    /// <summary>
    /// Picker with a rounded border and an optional tinted icon (a drawable name) at its right edge.
    /// </summary>
    public class KBPicker : Picker, IBorderedElement
    {
        public static readonly BindableProperty BorderColorProperty = BorderedElement.BorderColorProperty;
        public static readonly BindableProperty CornerRadiusProperty = BorderedElement.CornerRadiusProperty;
        public static readonly BindableProperty BorderWidthProperty = BorderedElement.BorderWidthProperty;
        public static readonly BindableProperty PaddingProperty = BorderedElement.PaddingProperty;
        /// <summary>
        /// A drawable name held as text; the default is null, meaning no icon.
        /// </summary>
        public static readonly BindableProperty ImageProperty = BindableProperty.Create(nameof(Image), typeof(string), typeof(KBPicker));
        /// <summary>
        /// Defaults to Color.Default, meaning no tint colour has been chosen.
        /// </summary>
        public static readonly BindableProperty ImageTintColorProperty = BindableProperty.Create(nameof(ImageTintColor), typeof(Color), typeof(KBPicker), Color.Default);

        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public float BorderWidth { get => (float)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public string Image { get => (string)GetValue(ImageProperty); set => SetValue(ImageProperty, value); }
        public Color ImageTintColor { get => (Color)GetValue(ImageTintColorProperty); set => SetValue(ImageTintColorProperty, value); }
    }
}
