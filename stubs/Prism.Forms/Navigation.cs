// Stand-in for Prism.Forms navigation: URI navigation over Forms pages and the Rg popup stack.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Prism.AppModel;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Prism.Navigation
{
    /// <summary>
    /// This interface has only Add, ContainsKey, GetValue and TryGetValue, unlike Prism's
    /// parameters interface, which also has Count, Keys and GetValues.
    /// </summary>
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);
        bool ContainsKey(string key);
        T GetValue<T>(string key);
        bool TryGetValue<T>(string key, out T value);
    }

    public class NavigationParameters : INavigationParameters
    {
        readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public NavigationParameters() { }

        public NavigationParameters(string query)
        {
            if (string.IsNullOrWhiteSpace(query)) return;
            foreach (var pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var i = pair.IndexOf('=');
                var key = Uri.UnescapeDataString(i < 0 ? pair : pair.Substring(0, i));
                Add(key, i < 0 ? null : Uri.UnescapeDataString(pair.Substring(i + 1).Replace('+', ' ')));
            }
        }

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));
        public bool ContainsKey(string key) => _entries.Any(e => e.Key == key);

        public T GetValue<T>(string key)
        {
            foreach (var e in _entries)
                if (e.Key == key && TryConvert(e.Value, out T v)) return v;
            return default;
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            foreach (var e in _entries)
                if (e.Key == key && TryConvert(e.Value, out value)) return true;
            value = default;
            return false;
        }

        static bool TryConvert<T>(object o, out T value)
        {
            value = default;
            if (o == null) return !typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null;
            if (o is T t) { value = t; return true; }
            try
            {
                var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                value = (T)(target.IsEnum ? Enum.Parse(target, o.ToString(), true) : Convert.ChangeType(o, target, System.Globalization.CultureInfo.InvariantCulture));
                return true;
            }
            catch { return false; }
        }

        internal NavigationParameters With(INavigationParameters other)
        {
            var p = new NavigationParameters();
            foreach (var e in this) p.Add(e.Key, e.Value);
            if (other != null) foreach (var e in other) p.Add(e.Key, e.Value);
            return p;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public override string ToString() => "?" + string.Join("&", _entries.Select(e => $"{Uri.EscapeDataString(e.Key)}={Uri.EscapeDataString(e.Value?.ToString() ?? "")}"));
    }

    public interface INavigationResult
    {
        bool Success { get; }
        Exception Exception { get; }
    }

    public class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }
        public Exception Exception { get; set; }
        public override string ToString() => Success ? "Navigation succeeded" : $"Navigation failed: {Exception?.Message}";
    }

    /// <summary>
    /// The service here takes the target only as a string, with the modal and animation options on
    /// the interface itself, whereas Prism's INavigationService also takes a Uri and keeps those
    /// options in other overloads.
    /// </summary>
    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware
    {
        void OnNavigatingTo(INavigationParameters parameters);
    }

    public interface IInitialize { void Initialize(INavigationParameters parameters); }
    public interface IInitializeAsync { Task InitializeAsync(INavigationParameters parameters); }
    public interface IConfirmNavigation { bool CanNavigate(INavigationParameters parameters); }
    public interface IConfirmNavigationAsync { Task<bool> CanNavigateAsync(INavigationParameters parameters); }
    public interface IDestructible { void Destroy(); }

    public static class PageNavigationRegistry
    {
        static readonly Dictionary<string, Type> _pages = new Dictionary<string, Type>();
        public static void Register(string name, Type pageType) => _pages[name] = pageType;
        public static Type GetPageType(string name) =>
            _pages.TryGetValue(name, out var t) ? t : throw new KeyNotFoundException($"No page registered for navigation with the name '{name}'");
    }

    public class PageNavigationService : INavigationService
    {
        [ThreadStatic] static Page _contextPage;
        [ThreadStatic] static List<PageNavigationService> _pending;

        readonly IContainerProvider _container;

        // The page this service navigates from; null means the page on top.
        public Page Page { get; internal set; }

        public PageNavigationService(IContainerProvider container, Page page = null)
        {
            _container = container;
            Page = page;
        }

        // Only the object being built for a page (the page itself or its view model) gets that page's service.
        internal static PageNavigationService CreateFor(IContainerProvider container, bool direct)
        {
            var s = new PageNavigationService(container, direct ? _contextPage : null);
            if (direct && _contextPage == null) _pending?.Add(s);
            return s;
        }

        internal static object ResolveFor(IContainerProvider container, Type type, Page page)
        {
            var old = _contextPage;
            _contextPage = page;
            try { return container.Resolve(type); }
            finally { _contextPage = old; }
        }

        Page CreatePage(string name)
        {
            var type = PageNavigationRegistry.GetPageType(name);
            var oldPending = _pending;
            var oldContext = _contextPage;
            _pending = new List<PageNavigationService>();
            _contextPage = null;
            try
            {
                var page = (Page)_container.Resolve(type);
                foreach (var s in _pending) s.Page = page;
                if (!page.IsSet(ViewModelLocator.AutowireViewModelProperty) && page.BindingContext == null)
                    ViewModelLocator.Autowire(page);
                PageLifecycle.Hook(page);
                return page;
            }
            finally { _pending = oldPending; _contextPage = oldContext; }
        }

        static List<(string Name, NavigationParameters Query)> Parse(string uri, out bool absolute)
        {
            uri = uri.Trim();
            absolute = uri.StartsWith("/");
            var list = new List<(string, NavigationParameters)>();
            foreach (var seg in uri.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                if (seg == ".") continue;
                var q = seg.IndexOf('?');
                list.Add(q < 0 ? (seg, new NavigationParameters()) : (seg.Substring(0, q), new NavigationParameters(seg.Substring(q + 1))));
            }
            if (list.Count == 0) throw new ArgumentException($"No page named in '{uri}'");
            return list;
        }

        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            try
            {
                var segments = Parse(name, out bool absolute);
                var app = Application.Current ?? throw new InvalidOperationException("No application");
                var fromPage = absolute ? PageUtilities.GetTopPage() : (Page != null && PageUtilities.IsAlive(Page) ? Page : PageUtilities.GetTopPage());
                var fromLeaf = PageUtilities.GetCurrentPage(fromPage);
                if (fromLeaf != null && !await PageUtilities.CanNavigate(fromLeaf, parameters ?? new NavigationParameters()))
                    return new NavigationResult { Exception = new NavigationException("The page did not allow navigating away") };

                var created = new List<(Page Page, INavigationParameters Parameters)>();
                foreach (var (segName, query) in segments)
                {
                    var p = CreatePage(segName);
                    var ps = query.With(parameters);
                    created.Add((p, ps));
                    await PageUtilities.Initialize(p, ps);
                }

                var before = PageUtilities.Snapshot();
                var oldTree = PageUtilities.AllPages();
                var first = created[0].Page;
                var rest = created.Skip(1).Select(c => c.Page).ToList();

                if (absolute || app.MainPage == null)
                {
                    await PopupNavigation.Instance.PopAllAsync(false);
                    while (app.MainPage != null && app.MainPage.Navigation.ModalStack.Count > 0) await app.MainPage.Navigation.PopModalAsync(false);
                    var (root, leftover) = await Compose(first, rest);
                    app.MainPage = root;
                    foreach (var extra in leftover) await PushOnto(extra, app.MainPage, useModalNavigation, animated);
                }
                else
                {
                    var target = fromPage;
                    if (target is PopupPage && !(first is PopupPage)) target = PageUtilities.GetTopPage(false);
                    await PushOnto(first, target, useModalNavigation, animated, rest);
                }

                if (fromLeaf != null) PageUtilities.InvokeOn<INavigatedAware>(fromLeaf, a => a.OnNavigatedFrom(parameters ?? new NavigationParameters()));
                foreach (var (p, ps) in created) PageUtilities.InvokeOn<INavigatedAware>(p, a => a.OnNavigatedTo(ps));
                PageUtilities.TopChanged(before);
                foreach (var p in oldTree.Where(p => !PageUtilities.IsAlive(p))) PageUtilities.Destroy(p);
                return new NavigationResult { Success = true };
            }
            catch (Exception e)
            {
                return new NavigationResult { Exception = e };
            }
        }

        // Builds "main/navigation/x" into containers; pages a container cannot hold come back in leftover.
        static async Task<(Page Root, List<Page> Leftover)> Compose(Page first, List<Page> rest)
        {
            if (rest.Count == 0) return (first, rest);
            if (first is MasterDetailPage md)
            {
                var (detail, left) = await Compose(rest[0], rest.Skip(1).ToList());
                md.Detail = detail;
                return (md, left);
            }
            if (first is NavigationPage nav)
            {
                int i = 0;
                for (; i < rest.Count && !(rest[i] is PopupPage) && !(rest[i] is NavigationPage) && !(rest[i] is MasterDetailPage); i++)
                    await nav.PushAsync(rest[i], false);
                return (nav, rest.Skip(i).ToList());
            }
            return (first, rest);
        }

        static async Task PushOnto(Page page, Page target, bool? modal, bool animated, List<Page> rest = null)
        {
            var (composed, leftover) = await Compose(page, rest ?? new List<Page>());
            if (composed is PopupPage popup)
                await PopupNavigation.Instance.PushAsync(popup, animated);
            else if (modal == true || target == null)
                await Application.Current.MainPage.Navigation.PushModalAsync(composed, animated);
            else if (target is MasterDetailPage md)
            {
                md.Detail = composed;
                md.IsPresented = false;
            }
            else if (target is NavigationPage nav)
                await nav.PushAsync(composed, animated);
            else if (target.Parent is NavigationPage parentNav && !(composed is NavigationPage))
                await parentNav.PushAsync(composed, animated);
            else if (target is TabbedPage tabs)
                await PushOnto(page, tabs.CurrentPage, modal, animated, rest);
            else
                await Application.Current.MainPage.Navigation.PushModalAsync(composed, animated);
            foreach (var extra in leftover) await PushOnto(extra, PageUtilities.GetTopPage(), modal, animated);
        }

        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            try
            {
                parameters = parameters ?? new NavigationParameters();
                var app = Application.Current;
                var popups = PopupNavigation.Instance.PopupStack;
                var modals = app.MainPage?.Navigation.ModalStack;
                Page leaving;
                Func<Task> pop;
                if (popups.Count > 0)
                {
                    leaving = popups[popups.Count - 1];
                    pop = () => PopupNavigation.Instance.RemovePageAsync((PopupPage)leaving, animated);
                }
                else if (modals != null && modals.Count > 0)
                {
                    leaving = modals[modals.Count - 1];
                    var inner = PageUtilities.GetCurrentPage(leaving);
                    if (useModalNavigation != true && inner?.Parent is NavigationPage n && n.Navigation.NavigationStack.Count > 1)
                    {
                        leaving = inner;
                        pop = () => n.PopAsync(animated);
                    }
                    else pop = () => app.MainPage.Navigation.PopModalAsync(animated);
                }
                else
                {
                    var leaf = PageUtilities.GetCurrentPage(Page != null && PageUtilities.IsAlive(Page) ? Page : app.MainPage);
                    if (!(leaf?.Parent is NavigationPage n) || n.Navigation.NavigationStack.Count < 2)
                        return new NavigationResult { Exception = new NavigationException("There is no page to go back to") };
                    leaving = n.CurrentPage;
                    pop = () => n.PopAsync(animated);
                }

                var leavingLeaf = PageUtilities.GetCurrentPage(leaving);
                if (!await PageUtilities.CanNavigate(leavingLeaf, parameters))
                    return new NavigationResult { Exception = new NavigationException("The page did not allow going back") };

                var before = PageUtilities.Snapshot();
                await pop();
                var below = PageUtilities.GetTopPage();
                PageUtilities.InvokeOn<INavigatedAware>(leavingLeaf, a => a.OnNavigatedFrom(parameters));
                PageUtilities.InvokeOn<INavigatedAware>(below, a => a.OnNavigatedTo(parameters));
                PageUtilities.TopChanged(before);
                foreach (var p in PageUtilities.Tree(leaving)) PageUtilities.Destroy(p);
                return new NavigationResult { Success = true };
            }
            catch (Exception e)
            {
                return new NavigationResult { Exception = e };
            }
        }
    }

    public class NavigationException : Exception
    {
        public NavigationException(string message) : base(message) { }
    }
}

namespace Prism.Common
{
    using Prism.Navigation;

    public static class PageUtilities
    {
        // The innermost page shown by a page: through modal pages, master-detail, navigation and tabs.
        public static Page GetCurrentPage(Page mainPage)
        {
            var page = mainPage;
            if (page != null && page == Application.Current?.MainPage && page.Navigation.ModalStack.Count > 0)
                page = page.Navigation.ModalStack.Last();
            while (true)
            {
                switch (page)
                {
                    case MasterDetailPage md when md.Detail != null: page = md.Detail; continue;
                    case NavigationPage nav when nav.CurrentPage != null: page = nav.CurrentPage; continue;
                    case TabbedPage tabs when tabs.CurrentPage != null: page = tabs.CurrentPage; continue;
                }
                return page;
            }
        }

        // The page on top of everything: popups, then modal pages, then the main page's current page.
        public static Page GetTopPage(bool withPopups = true)
        {
            var popups = PopupNavigation.Instance.PopupStack;
            if (withPopups && popups.Count > 0) return popups[popups.Count - 1];
            return GetCurrentPage(Application.Current?.MainPage);
        }

        internal static IEnumerable<Page> Tree(Page root)
        {
            if (root == null) yield break;
            switch (root)
            {
                case MasterDetailPage md:
                    foreach (var p in Tree(md.Master)) yield return p;
                    foreach (var p in Tree(md.Detail)) yield return p;
                    break;
                case NavigationPage nav:
                    foreach (var p in nav.Navigation.NavigationStack.ToList()) foreach (var q in Tree(p)) yield return q;
                    break;
                case TabbedPage tabs:
                    foreach (var p in tabs.Children.ToList()) foreach (var q in Tree(p)) yield return q;
                    break;
            }
            yield return root;
        }

        internal static List<Page> AllPages()
        {
            var main = Application.Current?.MainPage;
            var list = Tree(main).ToList();
            if (main != null) foreach (var m in main.Navigation.ModalStack) list.AddRange(Tree(m));
            list.AddRange(PopupNavigation.Instance.PopupStack);
            return list;
        }

        internal static bool IsAlive(Page page) => AllPages().Contains(page);

        internal static void InvokeOn<T>(Page page, Action<T> action) where T : class
        {
            if (page == null) return;
            if (page is T p) action(p);
            if (page.BindingContext is T vm && !ReferenceEquals(vm, page) && !ReferenceEquals(vm, page.Parent?.BindingContext)) action(vm);
        }

        internal static async Task<bool> CanNavigate(Page page, INavigationParameters parameters)
        {
            bool ok = true;
            InvokeOn<IConfirmNavigation>(page, c => ok &= c.CanNavigate(parameters));
            if (!ok) return false;
            var tasks = new List<Task<bool>>();
            InvokeOn<IConfirmNavigationAsync>(page, c => tasks.Add(c.CanNavigateAsync(parameters)));
            foreach (var t in tasks) if (!await t) return false;
            return true;
        }

        internal static async Task Initialize(Page page, INavigationParameters parameters)
        {
            InvokeOn<IInitialize>(page, i => i.Initialize(parameters));
            var tasks = new List<Task>();
            InvokeOn<IInitializeAsync>(page, i => tasks.Add(i.InitializeAsync(parameters)));
            foreach (var t in tasks) await t;
            InvokeOn<INavigationAware>(page, a => a.OnNavigatingTo(parameters));
        }

        static readonly ConditionalWeakTable<Page, object> _destroyed = new ConditionalWeakTable<Page, object>();

        internal static void Destroy(Page page)
        {
            if (_destroyed.TryGetValue(page, out _)) return;
            _destroyed.Add(page, null);
            InvokeOn<IDestructible>(page, d => d.Destroy());
            page.Behaviors?.Clear();
        }

        internal static (Page Top, List<Page> Chain) Snapshot() => (GetTopPage(), Chain());

        // Main page (or top modal) down to its current page, popups left out.
        static List<Page> Chain()
        {
            var list = new List<Page>();
            var page = Application.Current?.MainPage;
            if (page != null && page.Navigation.ModalStack.Count > 0) page = page.Navigation.ModalStack.Last();
            while (page != null)
            {
                list.Add(page);
                page = page switch
                {
                    MasterDetailPage md => md.Detail,
                    NavigationPage nav => nav.CurrentPage,
                    TabbedPage tabs => tabs.CurrentPage,
                    _ => null
                };
            }
            return list;
        }

        // After a change: disappearing/appearing for the pages that left/joined the shown chain, IActiveAware for the top page.
        internal static void TopChanged((Page Top, List<Page> Chain) before)
        {
            var newTop = GetTopPage();
            var chain = Chain();
            foreach (var p in Enumerable.Reverse(before.Chain).Where(p => !chain.Contains(p))) p.SendDisappearing();
            foreach (var p in chain) p.SendAppearing();
            if (before.Top != newTop)
            {
                InvokeOn<IActiveAware>(before.Top, a => a.IsActive = false);
                InvokeOn<IActiveAware>(newTop, a => a.IsActive = true);
            }
        }
    }
}
