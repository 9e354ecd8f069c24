// Stand-in for Rg.Plugins.Popup: popup pages on their own stack above the app's pages.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Interfaces;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions { Center }
}

namespace Rg.Plugins.Popup.Interfaces.Animations
{
    public interface IPopupAnimation { }
}

namespace Rg.Plugins.Popup.Converters.TypeConverters
{
    public class EasingTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var field = typeof(Easing).GetField(value?.Trim() ?? "");
            if (field == null) throw new FormatException($"Unknown easing '{value}'");
            return field.GetValue(null);
        }
    }
}

namespace Rg.Plugins.Popup.Animations
{
    public class ScaleAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; } = 200;
        public uint DurationOut { get; set; } = 200;
        [TypeConverter(typeof(Converters.TypeConverters.EasingTypeConverter))]
        public Easing EasingIn { get; set; } = Easing.Linear;
        [TypeConverter(typeof(Converters.TypeConverters.EasingTypeConverter))]
        public Easing EasingOut { get; set; } = Easing.Linear;
        public bool HasBackgroundAnimation { get; set; } = true;
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; } = 0.8;
        public double ScaleOut { get; set; } = 0.8;
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);
        public static readonly BindableProperty BackgroundClickedCommandProperty =
            BindableProperty.Create(nameof(BackgroundClickedCommand), typeof(ICommand), typeof(PopupPage));

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        public ICommand BackgroundClickedCommand
        {
            get => (ICommand)GetValue(BackgroundClickedCommandProperty);
            set => SetValue(BackgroundClickedCommandProperty, value);
        }

        public IPopupAnimation Animation { get; set; }

        public event EventHandler BackgroundClicked;

        // A tap outside the popup's content (the device calls this).
        public async Task SendBackgroundClick()
        {
            BackgroundClicked?.Invoke(this, EventArgs.Empty);
            if (BackgroundClickedCommand?.CanExecute(null) == true)
                BackgroundClickedCommand.Execute(null);
            if (CloseWhenBackgroundIsClicked && System.Linq.Enumerable.Contains(PopupNavigation.Instance.PopupStack, this))
                await PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}

namespace Rg.Plugins.Popup.Interfaces
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAllAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();

        class PopupNavigationImpl : IPopupNavigation
        {
            readonly List<PopupPage> _stack = new List<PopupPage>();
            public IReadOnlyList<PopupPage> PopupStack => _stack.AsReadOnly();

            /// <summary>
            /// animate is ignored here and the task is already complete, so the page counts as
            /// shown at once, whereas the library plays the page's Animation before its push task
            /// ends.
            /// </summary>
            public Task PushAsync(PopupPage page, bool animate = true)
            {
                if (page == null) throw new ArgumentNullException(nameof(page));
                if (_stack.Contains(page)) throw new InvalidOperationException("The page has already been pushed");
                if (page.Parent == null) page.Parent = Application.Current;
                // Shown by the platform, so the page can raise alerts like any other.
                ((IVisualElementController)page).IsPlatformEnabled = true;
                _stack.Add(page);
                page.SendAppearing();
                return Task.CompletedTask;
            }

            public async Task PopAllAsync(bool animate = true)
            {
                while (_stack.Count > 0) await RemovePageAsync(_stack[_stack.Count - 1], animate);
            }

            /// <summary>
            /// Likewise, no closing animation runs here before the page leaves the stack.
            /// </summary>
            public Task RemovePageAsync(PopupPage page, bool animate = true)
            {
                if (!_stack.Remove(page)) throw new InvalidOperationException("The page is not in the popup stack");
                page.SendDisappearing();
                if (page.Parent == Application.Current) page.Parent = null;
                return Task.CompletedTask;
            }
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    // LocationsView.xaml.cs and BarcodePage.xaml.cs import this namespace without using a type from it.
    internal static class NamespaceMarker { }
}
