/*
 * Tints a view through an attached TintColor property that XAML can set on any view. Each change
 * of the property reaches AttachEffect, which removes the first ImageTintEffect already on the
 * view and adds a new one carrying the new color. The platform side is located through the effect
 * name passed to the base constructor.
 */
using System.Linq;
using Xamarin.Forms; 

namespace Talsafen.Effects
{
    public partial class ImageTintEffect : RoutingEffect
    {
        public Color TintColor { get; set; }

        public static Color GetTintColor(BindableObject element)
        {
            return (Color)element.GetValue(TintColorProperty);
        }

        public static void SetTintColor(BindableObject element, Color value)
        {
            element.SetValue(TintColorProperty, value);
        }

        private static void OnTintColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A bindable that is not a View becomes null here, and AttachEffect then returns
            // without doing anything.
            AttachEffect(bindable as View, (Color)newValue);
        }

        private static void AttachEffect(View element, Color color)
        {
            if (element == null)
                return;

            // Replacing the effect instead of adding another keeps tints from piling up on
            // repeated color changes; FirstOrDefault removes only the first match.
            var existing = element.Effects.FirstOrDefault(x => x is ImageTintEffect) as ImageTintEffect;
            if (existing != null)
                element.Effects.Remove(existing);

            element.Effects.Add(new ImageTintEffect(color));
        }
        /// <summary>
        /// Attached property so XAML can set the tint on any view; changes go through
        /// OnTintColorPropertyChanged.
        /// </summary>
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.CreateAttached("TintColor", typeof(Color), typeof(ImageTintEffect),
                Color.Default, BindingMode.OneWay, null, OnTintColorPropertyChanged);

        /// <summary>
        /// The instance TintColor is a plain property holding this effect's color, separate from
        /// the attached bindable value.
        /// </summary>
        public ImageTintEffect(Color color)
            : base("com.calrivio.ImageTintEffect") => TintColor = color;
    }
}
