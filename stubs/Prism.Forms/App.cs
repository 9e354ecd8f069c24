// Stand-in for Prism.Forms: application base, view model locator, page services and behaviors.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.AppModel;
using Prism.Common;
using Prism.Events;
using Prism.Ioc;
using Prism.Logging;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Behaviors")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.DryIoc")]

namespace Prism
{
    public abstract class PrismApplicationBase : Application
    {
        public new static PrismApplicationBase Current => Application.Current as PrismApplicationBase;

        public IContainerProvider Container { get; }

        protected INavigationService NavigationService { get; set; }

        protected PrismApplicationBase(IPlatformInitializer initializer = null)
        {
            if (Application.Current != this) Application.Current = this;
            var container = new Container();
            Container = container;
            container.RegisterInstance(typeof(IContainerProvider), container);
            container.RegisterSingleton(typeof(IEventAggregator), typeof(EventAggregator));
            container.RegisterSingleton(typeof(ILoggerFacade), typeof(DebugLogger));
            container.RegisterSingleton(typeof(IPageDialogService), typeof(PageDialogService));
            container.RegisterSingleton(typeof(IDeviceService), typeof(DeviceService));
            container.RegisterSingleton(typeof(IDialogService), typeof(DialogService));
            initializer?.RegisterTypes(container);
            RegisterTypes(container);
            NavigationService = container.Resolve<INavigationService>();
            OnInitialized();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();

        protected override void OnResume()
        {
            base.OnResume();
            foreach (var p in ShownPages()) PageUtilities.InvokeOn<IApplicationLifecycleAware>(p, a => a.OnResume());
        }

        protected override void OnSleep()
        {
            base.OnSleep();
            foreach (var p in ShownPages()) PageUtilities.InvokeOn<IApplicationLifecycleAware>(p, a => a.OnSleep());
        }

        static IEnumerable<Page> ShownPages()
        {
            var top = PageUtilities.GetTopPage();
            for (Element e = top; e is Page p; e = e.Parent) yield return p;
        }
    }
}

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        static readonly Dictionary<Type, Type> _viewModels = new Dictionary<Type, Type>();

        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool), typeof(ViewModelLocator), false,
                propertyChanged: (b, o, n) => { if ((bool)n) Autowire(b); });

        public static bool GetAutowireViewModel(BindableObject bindable) => (bool)bindable.GetValue(AutowireViewModelProperty);
        public static void SetAutowireViewModel(BindableObject bindable, bool value) => bindable.SetValue(AutowireViewModelProperty, value);

        internal static void Register(Type view, Type viewModel) => _viewModels[view] = viewModel;

        // Binds the view model registered for the view, resolved with the view's own navigation service.
        internal static void Autowire(BindableObject view)
        {
            // Only views passed to Register get a view model in this stub. Prism also finds a view
            // model by naming convention, for example Views.MainPage to
            // ViewModels.MainPageViewModel, but this stub has no such fallback, so an unregistered
            // view is left without one.
            if (!_viewModels.TryGetValue(view.GetType(), out var vmType) || PrismApplicationBase.Current == null) return;
            var page = view as Page ?? (view as Element)?.Parent as Page;
            view.BindingContext = PageNavigationService.ResolveFor(PrismApplicationBase.Current.Container, vmType, page);
            if (view is Page p) PageLifecycle.Hook(p);
        }
    }

    static class PageLifecycle
    {
        static readonly ConditionalWeakTable<Page, object> _hooked = new ConditionalWeakTable<Page, object>();

        internal static void Hook(Page page)
        {
            if (_hooked.TryGetValue(page, out _)) return;
            _hooked.Add(page, null);
            page.Appearing += (s, e) => PageUtilities.InvokeOn<IPageLifecycleAware>(page, a => a.OnAppearing());
            page.Disappearing += (s, e) => PageUtilities.InvokeOn<IPageLifecycleAware>(page, a => a.OnDisappearing());
        }
    }
}

namespace Prism.Services
{
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);
        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);
    }

    // Shows alerts on the page on top the Forms way (Page.DisplayAlert), which the device answers.
    public class PageDialogService : IPageDialogService
    {
        static Page Top => PageUtilities.GetTopPage() ?? throw new InvalidOperationException("No page to show the alert on");
        public Task DisplayAlertAsync(string title, string message, string cancelButton) => Top.DisplayAlert(title, message, cancelButton);
        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton) => Top.DisplayAlert(title, message, acceptButton, cancelButton);
    }

    public interface IDeviceService
    {
        void BeginInvokeOnMainThread(Action action);
    }

    public class DeviceService : IDeviceService
    {
        public void BeginInvokeOnMainThread(Action action) => Device.BeginInvokeOnMainThread(action);
    }
}

namespace Prism.Services.Dialogs
{
    public interface IDialogParameters { }
    /// <summary>
    /// IDialogService has no members in this stub, unlike Prism, where its ShowDialog method opens
    /// a registered dialog view and passes it IDialogParameters.
    /// </summary>
    public interface IDialogService { }
    class DialogService : IDialogService { }
}

namespace Prism.Behaviors
{
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        VisualElement _owner;
        EventInfo _event;
        Delegate _handler;

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _owner = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OwnerBindingContextChanged;
            _event = bindable.GetType().GetRuntimeEvent(EventName ?? "") ?? throw new ArgumentException($"No event '{EventName}' on {bindable.GetType().Name}");
            var invoke = typeof(EventToCommandBehavior).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic);
            _handler = invoke.CreateDelegate(_event.EventHandlerType, this);
            _event.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            _event?.RemoveEventHandler(bindable, _handler);
            bindable.BindingContextChanged -= OwnerBindingContextChanged;
            _owner = null;
            base.OnDetachingFrom(bindable);
        }

        void OwnerBindingContextChanged(object sender, EventArgs e) => BindingContext = _owner?.BindingContext;

        void OnEvent(object sender, object eventArgs)
        {
            var parameter = CommandParameter ?? eventArgs;
            if (Command?.CanExecute(parameter) == true) Command.Execute(parameter);
        }
    }
}
