// Stand-in for Forms9Patch: Label, SegmentedControl/Segment, ManualLayout and Cell<T> as the app uses them, built from plain Forms views.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Forms9Patch
{
    public enum AutoFit { None, Width }

    public class Label : Xamarin.Forms.Label
    {
        public static readonly BindableProperty LinesProperty = BindableProperty.Create(nameof(Lines), typeof(int), typeof(Label), 0,
            propertyChanged: (b, o, n) => { if ((int)n > 0) ((Label)b).MaxLines = (int)n; });
        /// <summary>
        /// AutoFit is stored but nothing reads it, so AutoFit.Width changes no font size in this
        /// stub, unlike Forms9Patch, which shrinks the font so the text fits the label's width.
        /// </summary>
        public static readonly BindableProperty AutoFitProperty = BindableProperty.Create(nameof(AutoFit), typeof(AutoFit), typeof(Label), AutoFit.None);

        public int Lines { get => (int)GetValue(LinesProperty); set => SetValue(LinesProperty, value); }
        public AutoFit AutoFit { get => (AutoFit)GetValue(AutoFitProperty); set => SetValue(AutoFitProperty, value); }
    }

    public class ManualLayout : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(ManualLayout), Color.Default);
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
    }

    public class Segment : BindableObject
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Segment), null);
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(Segment), false, BindingMode.TwoWay);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }
    }

    // Each segment is drawn as a Button; tapping it selects that segment and deselects the others.
    [ContentProperty(nameof(Segments))]
    public class SegmentedControl : ManualLayout
    {
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SegmentedControl), Color.Default, propertyChanged: Redraw);
        public static readonly BindableProperty SelectedTextColorProperty = BindableProperty.Create(nameof(SelectedTextColor), typeof(Color), typeof(SegmentedControl), Color.Default, propertyChanged: Redraw);
        public static readonly BindableProperty SelectedBackgroundColorProperty = BindableProperty.Create(nameof(SelectedBackgroundColor), typeof(Color), typeof(SegmentedControl), Color.Default, propertyChanged: Redraw);

        readonly StackLayout _row = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };

        public SegmentedControl()
        {
            Segments.CollectionChanged += OnSegmentsChanged;
            Content = _row;
        }

        public ObservableCollection<Segment> Segments { get; } = new ObservableCollection<Segment>();
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Color SelectedTextColor { get => (Color)GetValue(SelectedTextColorProperty); set => SetValue(SelectedTextColorProperty, value); }
        public Color SelectedBackgroundColor { get => (Color)GetValue(SelectedBackgroundColorProperty); set => SetValue(SelectedBackgroundColorProperty, value); }

        void OnSegmentsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var s in e.NewItems?.Cast<Segment>() ?? Enumerable.Empty<Segment>())
            {
                SetInheritedBindingContext(s, BindingContext);
                s.PropertyChanged += (o, a) =>
                {
                    if (a.PropertyName == nameof(Segment.IsSelected) && s.IsSelected)
                        foreach (var other in Segments.Where(x => x != s)) other.IsSelected = false;
                    Draw();
                };
            }
            Draw();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var s in Segments) SetInheritedBindingContext(s, BindingContext);
        }

        static void Redraw(BindableObject b, object o, object n) => ((SegmentedControl)b).Draw();

        void Draw()
        {
            while (_row.Children.Count > Segments.Count) _row.Children.RemoveAt(_row.Children.Count - 1);
            for (int i = 0; i < Segments.Count; i++)
            {
                if (i == _row.Children.Count)
                {
                    var b = new Button { HorizontalOptions = LayoutOptions.FillAndExpand };
                    b.Clicked += (o, a) => Segments[_row.Children.IndexOf(b)].IsSelected = true;
                    _row.Children.Add(b);
                }
                var s = Segments[i];
                var button = (Button)_row.Children[i];
                button.Text = s.Text;
                button.TextColor = s.IsSelected ? SelectedTextColor : TextColor;
                button.BackgroundColor = s.IsSelected ? SelectedBackgroundColor : BackgroundColor;
                button.BorderColor = BorderColor;
            }
        }
    }

    public class Cell<T> : ViewCell where T : BindableObject
    {
    }
}
