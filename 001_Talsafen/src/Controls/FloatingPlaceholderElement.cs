/*
 * Stacks a small title label, an input view supplied by a subclass, and the error label, and binds
 * the shared placeholder and colors onto them. A subclass builds its input, calls Compose to place
 * it, and calls ValueChanged whenever its value changes. The title is visible only while a value
 * is present, so the placeholder moves from the empty input to the title above it.
 */
using Xamarin.Forms;

namespace Talsafen.Controls
{
    /// <summary>
    /// Lays out a title above the input, the input, and the error below it. The title shows the
    /// placeholder once the field has a value, while the input shows it while empty.
    /// </summary>
    public class FloatingPlaceholderElement : ValidatableElement
    {
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(FloatingPlaceholderElement));
        public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(FloatingPlaceholderElement), Color.Default);
        public static readonly BindableProperty TitleTextColorProperty = BindableProperty.Create(nameof(TitleTextColor), typeof(Color), typeof(FloatingPlaceholderElement), Color.Default);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(FloatingPlaceholderElement), Color.Default);
        public static readonly BindableProperty ElementBackgroundColorProperty = BindableProperty.Create(nameof(ElementBackgroundColor), typeof(Color), typeof(FloatingPlaceholderElement), Color.Default);

        /// <summary>
        /// Hidden at start because no value has been reported yet; ValueChanged shows it.
        /// </summary>
        protected readonly Label TitleLabel = new Label { FontSize = 12, IsVisible = false };

        public FloatingPlaceholderElement()
        {
            Bind(TitleLabel, Label.TextProperty, nameof(Placeholder));
            Bind(TitleLabel, Label.TextColorProperty, nameof(TitleTextColor));
        }

        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public Color PlaceholderColor { get => (Color)GetValue(PlaceholderColorProperty); set => SetValue(PlaceholderColorProperty, value); }
        public Color TitleTextColor { get => (Color)GetValue(TitleTextColorProperty); set => SetValue(TitleTextColorProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Color ElementBackgroundColor { get => (Color)GetValue(ElementBackgroundColorProperty); set => SetValue(ElementBackgroundColorProperty, value); }

        /// <summary>
        /// Binds the input's background to ElementBackgroundColor and registers it through SetInput
        /// before placing it between the title and the error label; each call replaces Content.
        /// </summary>
        protected void Compose(View input)
        {
            Bind(input, VisualElement.BackgroundColorProperty, nameof(ElementBackgroundColor));
            SetInput(input);
            Content = new StackLayout { Spacing = 2, Children = { TitleLabel, input, ErrorLabel } };
        }

        /// <summary>
        /// The title's visibility is updated before the base change handling runs.
        /// </summary>
        protected void ValueChanged(bool hasValue)
        {
            TitleLabel.IsVisible = hasValue;
            OnValueChanged();
        }
    }
}
