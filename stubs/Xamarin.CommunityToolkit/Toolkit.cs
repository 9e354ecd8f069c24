// Stand-in for Xamarin.CommunityToolkit: TabView/TabViewItem, CornerRadiusEffect, EventToCommandBehavior and XCT.Init as the app uses them.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Effects")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Behaviors")]

namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        public static bool IsInitialized { get; private set; }
        public static void Init() => IsInitialized = true;
    }
}

namespace Xamarin.CommunityToolkit.Effects
{
    public static class CornerRadiusEffect
    {
        /// <summary>
        /// Setting this only stores the value, so no view's corners get rounded. In
        /// Xamarin.CommunityToolkit, setting it also attaches an effect that draws the view with
        /// rounded corners.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.CreateAttached("CornerRadius", typeof(CornerRadius), typeof(CornerRadiusEffect), default(CornerRadius));
        public static CornerRadius GetCornerRadius(BindableObject view) => (CornerRadius)view.GetValue(CornerRadiusProperty);
        public static void SetCornerRadius(BindableObject view, CornerRadius value) => view.SetValue(CornerRadiusProperty, value);
    }
}

namespace Xamarin.CommunityToolkit.Behaviors
{
    // Runs Command (with CommandParameter, else the event args) whenever the attached view raises EventName.
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        VisualElement _view;
        EventInfo _event;
        Delegate _handler;

        protected override void OnAttachedTo(VisualElement view)
        {
            base.OnAttachedTo(view);
            _view = view;
            BindingContext = view.BindingContext;
            view.BindingContextChanged += OnViewBindingContextChanged;
            _event = view.GetType().GetRuntimeEvent(EventName) ?? throw new ArgumentException($"No event '{EventName}' on {view.GetType().Name}");
            _handler = Delegate.CreateDelegate(_event.EventHandlerType, this, typeof(EventToCommandBehavior).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance));
            _event.AddEventHandler(view, _handler);
        }

        protected override void OnDetachingFrom(VisualElement view)
        {
            _event?.RemoveEventHandler(view, _handler);
            view.BindingContextChanged -= OnViewBindingContextChanged;
            _view = null;
            base.OnDetachingFrom(view);
        }

        void OnViewBindingContextChanged(object sender, EventArgs e) => BindingContext = _view?.BindingContext;

        void OnEvent(object sender, EventArgs e)
        {
            var parameter = CommandParameter ?? e;
            if (Command?.CanExecute(parameter) == true)
                Command.Execute(parameter);
        }
    }
}

namespace Xamarin.CommunityToolkit.UI.Views
{
    public enum TabStripPlacement { Top, Bottom }

    // A tab header: shown through its ControlTemplate; tapping it runs TapCommand and selects the tab when it has Content.
    public class TabViewItem : TemplatedView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TabViewItem), null);
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(TabViewItem), null, propertyChanged: Update);
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(TabViewItem), null, propertyChanged: Update);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(TabViewItem), Color.Default, propertyChanged: Update);
        public static readonly BindableProperty TextColorSelectedProperty = BindableProperty.Create(nameof(TextColorSelected), typeof(Color), typeof(TabViewItem), Color.Default, propertyChanged: Update);
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TabViewItem), false, propertyChanged: Update);
        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(TabViewItem), null);
        public static readonly BindableProperty CurrentTextColorProperty = BindableProperty.Create(nameof(CurrentTextColor), typeof(Color), typeof(TabViewItem), Color.Default);
        public static readonly BindableProperty CurrentIconProperty = BindableProperty.Create(nameof(CurrentIcon), typeof(ImageSource), typeof(TabViewItem), null);
        public static readonly BindableProperty CurrentContentProperty = BindableProperty.Create(nameof(CurrentContent), typeof(View), typeof(TabViewItem), null);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ImageSource Icon { get => (ImageSource)GetValue(IconProperty); set => SetValue(IconProperty, value); }
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Color TextColorSelected { get => (Color)GetValue(TextColorSelectedProperty); set => SetValue(TextColorSelectedProperty, value); }
        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }
        public ICommand TapCommand { get => (ICommand)GetValue(TapCommandProperty); set => SetValue(TapCommandProperty, value); }
        public Color CurrentTextColor => (Color)GetValue(CurrentTextColorProperty);
        public ImageSource CurrentIcon => (ImageSource)GetValue(CurrentIconProperty);
        public View CurrentContent => (View)GetValue(CurrentContentProperty);

        internal event EventHandler Tapped;

        public TabViewItem()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                if (TapCommand?.CanExecute(null) == true) TapCommand.Execute(null);
                Tapped?.Invoke(this, EventArgs.Empty);
            };
            GestureRecognizers.Add(tap);
        }

        static void Update(BindableObject b, object o, object n)
        {
            var item = (TabViewItem)b;
            item.SetValue(CurrentTextColorProperty, item.IsSelected && item.TextColorSelected != Color.Default ? item.TextColorSelected : item.TextColor);
            item.SetValue(CurrentIconProperty, item.Icon);
            item.SetValue(CurrentContentProperty, item.Content);
        }
    }

    // Tab strip of TabItems plus the selected tab's Content above (or below) it.
    public class TabView : ContentView
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabView), -1, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((TabView)b).ShowSelected());
        public static readonly BindableProperty TabStripHeightProperty = BindableProperty.Create(nameof(TabStripHeight), typeof(double), typeof(TabView), 48d, propertyChanged: (b, o, n) => ((TabView)b)._strip.HeightRequest = (double)n);
        public static readonly BindableProperty TabStripBackgroundColorProperty = BindableProperty.Create(nameof(TabStripBackgroundColor), typeof(Color), typeof(TabView), Color.Default, propertyChanged: (b, o, n) => ((TabView)b)._strip.BackgroundColor = (Color)n);
        public static readonly BindableProperty TabStripPlacementProperty = BindableProperty.Create(nameof(TabStripPlacement), typeof(TabStripPlacement), typeof(TabView), TabStripPlacement.Top, propertyChanged: (b, o, n) => ((TabView)b).Arrange());
        /// <summary>
        /// This property and IsSwipeEnabled are only stored here: nothing animates a tab change or
        /// lets the user swipe between tabs. In the toolkit's TabView, both settings change how the
        /// tab contents behave.
        /// </summary>
        public static readonly BindableProperty IsTabTransitionEnabledProperty = BindableProperty.Create(nameof(IsTabTransitionEnabled), typeof(bool), typeof(TabView), true);
        public static readonly BindableProperty IsSwipeEnabledProperty = BindableProperty.Create(nameof(IsSwipeEnabled), typeof(bool), typeof(TabView), true);

        readonly StackLayout _strip = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0, HeightRequest = 48 };
        readonly ContentView _host = new ContentView { VerticalOptions = LayoutOptions.FillAndExpand };
        readonly StackLayout _root = new StackLayout { Spacing = 0 };

        public TabView()
        {
            TabItems.CollectionChanged += OnTabItemsChanged;
            Arrange();
            Content = _root;
        }

        public ObservableCollection<TabViewItem> TabItems { get; } = new ObservableCollection<TabViewItem>();
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public double TabStripHeight { get => (double)GetValue(TabStripHeightProperty); set => SetValue(TabStripHeightProperty, value); }
        public Color TabStripBackgroundColor { get => (Color)GetValue(TabStripBackgroundColorProperty); set => SetValue(TabStripBackgroundColorProperty, value); }
        public TabStripPlacement TabStripPlacement { get => (TabStripPlacement)GetValue(TabStripPlacementProperty); set => SetValue(TabStripPlacementProperty, value); }
        public bool IsTabTransitionEnabled { get => (bool)GetValue(IsTabTransitionEnabledProperty); set => SetValue(IsTabTransitionEnabledProperty, value); }
        public bool IsSwipeEnabled { get => (bool)GetValue(IsSwipeEnabledProperty); set => SetValue(IsSwipeEnabledProperty, value); }

        void Arrange()
        {
            _root.Children.Clear();
            _root.Children.Add(TabStripPlacement == TabStripPlacement.Top ? _strip : _host);
            _root.Children.Add(TabStripPlacement == TabStripPlacement.Top ? _host : _strip);
        }

        void OnTabItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var item in e.OldItems?.Cast<TabViewItem>() ?? Enumerable.Empty<TabViewItem>())
            {
                item.Tapped -= OnItemTapped;
                _strip.Children.Remove(item);
            }
            foreach (var item in e.NewItems?.Cast<TabViewItem>() ?? Enumerable.Empty<TabViewItem>())
            {
                item.Tapped += OnItemTapped;
                item.HorizontalOptions = LayoutOptions.FillAndExpand;
                _strip.Children.Insert(TabItems.IndexOf(item), item);
            }
            if (SelectedIndex < 0 && TabItems.Count > 0) SelectedIndex = 0;
            else ShowSelected();
        }

        void OnItemTapped(object sender, EventArgs e)
        {
            var item = (TabViewItem)sender;
            if (item.Content != null) SelectedIndex = TabItems.IndexOf(item);
        }

        void ShowSelected()
        {
            for (int i = 0; i < TabItems.Count; i++) TabItems[i].IsSelected = i == SelectedIndex;
            var content = SelectedIndex >= 0 && SelectedIndex < TabItems.Count ? TabItems[SelectedIndex].Content : null;
            if (_host.Content != content) _host.Content = content;
        }
    }
}
