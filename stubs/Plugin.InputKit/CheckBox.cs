// Stand-in for Plugin.InputKit: the labelled CheckBox (Text, IsChecked two-way) used by UserInfoOptIns.xaml, built from a Forms CheckBox and Label.
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class CheckBox : StackLayout
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(CheckBox), null,
            propertyChanged: (b, o, n) => ((CheckBox)b)._label.Text = (string)n);
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CheckBox)b)._box.IsChecked = (bool)n);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(CheckBox), Color.Default,
            propertyChanged: (b, o, n) => ((CheckBox)b)._label.TextColor = (Color)n);
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(CheckBox), Color.Default,
            propertyChanged: (b, o, n) => ((CheckBox)b)._box.Color = (Color)n);

        /// <summary>
        /// Type is stored but never read, so the box looks the same for every CheckType in this
        /// stub, unlike InputKit, where Type picks how the check mark is drawn.
        /// </summary>
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(CheckType), typeof(CheckBox), CheckType.Box);

        readonly Xamarin.Forms.CheckBox _box = new Xamarin.Forms.CheckBox();
        readonly Label _label = new Label { VerticalTextAlignment = TextAlignment.Center };

        public CheckBox()
        {
            Orientation = StackOrientation.Horizontal;
            _box.CheckedChanged += (s, e) => IsChecked = e.Value;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => IsChecked = !IsChecked;
            _label.GestureRecognizers.Add(tap);
            Children.Add(_box);
            Children.Add(_label);
        }

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public CheckType Type { get => (CheckType)GetValue(TypeProperty); set => SetValue(TypeProperty, value); }
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
    }

    public enum CheckType { Box, Material }
}
