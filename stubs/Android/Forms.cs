// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init puts a headless Forms platform in place, which gives each element that shows its renderer (plain view holders) and effects.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;
using AColor = Android.Graphics.Color;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        static readonly object s_dialogOwner = new object();
        public static bool IsInitialized { get; private set; }
        public static Context Context { get; private set; }

        public static void SetFlags(params string[] flags) => Device.SetFlags(flags);

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            if (IsInitialized) return;
            Device.PlatformServices = new HeadlessPlatformServices();
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Ticker.SetDefault(new HeadlessTicker());
            DependencyService.Register<ISystemResourcesProvider, HeadlessSystemResources>();
            DependencyService.Register<IDeserializer, HeadlessDeserializer>();
            Registrar.Registered.Register(typeof(VisualElement), typeof(DefaultRenderer));
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            MessagingCenter.Subscribe<Page, AlertArguments>(s_dialogOwner, Page.AlertSignalName, (p, a) => AddDialog(a, a.Result.Task));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(s_dialogOwner, Page.ActionSheetSignalName, (p, a) => AddDialog(a, a.Result.Task));
            MessagingCenter.Subscribe<Page, PromptArguments>(s_dialogOwner, Page.PromptSignalName, (p, a) => AddDialog(a, a.Result.Task));
            IsInitialized = true;
        }

        // Open alerts/action sheets/prompts stay in AndroidHost.Dialogs until answered (SetResult).
        static void AddDialog(object args, Task result)
        {
            lock (AndroidHost.Dialogs) AndroidHost.Dialogs.Add(args);
            result.ContinueWith(_ => { lock (AndroidHost.Dialogs) AndroidHost.Dialogs.Remove(args); }, TaskContinuationOptions.ExecuteSynchronously);
        }
    }

    class HeadlessDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// This stub uses fixed sizes: every device reports a 1080 by 1920 pixel screen, 360 by 640
        /// scaled, at factor 3. Xamarin.Forms on Android instead reads the real display metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    class HeadlessTicker : Ticker
    {
        Timer _timer;
        protected override void EnableTimer() => _timer ??= new Timer(_ => Device.BeginInvokeOnMainThread(() => SendSignals()), null, 0, 16);
        protected override void DisableTimer() { _timer?.Dispose(); _timer = null; }
    }

    class HeadlessSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var d = new ResourceDictionary();
            void Add(string key, double size) => d[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
            Add(Device.Styles.TitleStyleKey, 24);
            Add(Device.Styles.SubtitleStyleKey, 16);
            Add(Device.Styles.BodyStyleKey, 16);
            Add(Device.Styles.CaptionStyleKey, 12);
            Add(Device.Styles.ListItemTextStyleKey, 16);
            Add(Device.Styles.ListItemDetailTextStyleKey, 14);
            return d;
        }
    }

    // Application.Properties persist in the device's data folder, as the app's private storage would.
    class HeadlessDeserializer : IDeserializer
    {
        static readonly Type[] s_known = { typeof(DateTime), typeof(TimeSpan), typeof(Guid), typeof(string[]) };
        static string FilePath => Path.Combine(Xamarin.Essentials.DeviceStandIn.DataFolder, "PropertyStore.forms");
        static DataContractSerializer Serializer => new DataContractSerializer(typeof(Dictionary<string, object>), s_known);

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            try
            {
                if (File.Exists(FilePath))
                    using (var f = File.OpenRead(FilePath)) return Task.FromResult((IDictionary<string, object>)Serializer.ReadObject(f));
            }
            catch (Exception e) { Android.Util.Log.Warn("Forms", "could not read properties: " + e.Message); }
            return Task.FromResult<IDictionary<string, object>>(null);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            using (var f = File.Create(FilePath)) Serializer.WriteObject(f, new Dictionary<string, object>(properties));
            return Task.CompletedTask;
        }
    }

    // The app's private files (Forms' image cache), in the device's data folder.
    class HeadlessStorage : IIsolatedStorageFile
    {
        static string Full(string path) => Path.Combine(Xamarin.Essentials.DeviceStandIn.DataFolder, "files", path);
        public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    class HeadlessPlatformServices : IPlatformServices
    {
        static readonly HttpClient s_http = new HttpClient();
        static readonly HashSet<Timer> s_timers = new HashSet<Timer>();

        static SynchronizationContext Main => Xamarin.Essentials.DeviceStandIn.MainContext;
        public bool IsInvokeRequired => Main != null && SynchronizationContext.Current != Main;

        // Like Android's main Handler: always queued on the main loop (inline when the device runs no loop).
        public void BeginInvokeOnMainThread(Action action)
        {
            var main = Main;
            if (main == null) action();
            else main.Post(_ => action(), null);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer t = null;
            t = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (callback()) return;
                t.Dispose();
                lock (s_timers) s_timers.Remove(t);
            }), null, Timeout.Infinite, Timeout.Infinite);
            lock (s_timers) s_timers.Add(t);
            t.Change(interval, interval);
        }

        public Ticker CreateTicker() => new HeadlessTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body => 16,
            NamedSize.Caption => 12,
            NamedSize.Header => 96,
            NamedSize.Title => 24,
            NamedSize.Subtitle => 16,
            _ => typeof(Button).IsAssignableFrom(targetElementType) || typeof(InputView).IsAssignableFrom(targetElementType) ? 18 : 14,
        };

        public Color GetNamedColor(string name) => Color.Default;
        /// <summary>
        /// Always light in this stub, whereas Xamarin.Forms on Android follows the device's
        /// night-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => s_http.GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => new HeadlessStorage();
        public void OpenUriAction(Uri uri) => Xamarin.Essentials.Launcher.TryOpenAsync(uri.ToString());
        public void QuitApplication() => AndroidHost.CurrentActivity?.Finish();

        // A plausible measure: text runs ~0.55 em per character, one line high; other views 40x40 dp.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = null;
            double font = 14, extra = 0;
            switch (view)
            {
                case Label l: text = l.Text ?? l.FormattedText?.ToString(); font = l.FontSize; break;
                case Button b: text = b.Text; font = b.FontSize; extra = 32; break;
                case Entry e: text = string.IsNullOrEmpty(e.Text) ? e.Placeholder : e.Text; font = e.FontSize; extra = 24; break;
                case Editor ed: text = ed.Text; font = ed.FontSize; extra = 24; break;
            }
            if (text == null && !(view is Label)) return new SizeRequest(new Size(Math.Min(40, widthConstraint), Math.Min(40, heightConstraint)));
            var w = (text ?? "").Length * font * 0.55 + extra;
            var lines = double.IsInfinity(widthConstraint) || w <= widthConstraint ? 1 : Math.Ceiling(w / widthConstraint);
            var size = new Size(Math.Min(w, widthConstraint), lines * font * 1.3 + extra);
            return new SizeRequest(size, new Size(Math.Min(w, 40), size.Height));
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        Application _application;
        bool _paused;
        public static int TabLayoutResource { get; set; }

        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.Current = application;
            var nav = new HeadlessNavigation();
            application.NavigationProxy.Inner = nav;
            application.DescendantAdded += (s, e) => HeadlessNavigation.Enable(e.Element);
            application.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) { nav.Modals.Clear(); HeadlessNavigation.Enable(application.MainPage); } };
            // Popup pages show beside MainPage: they and what is added to them get renderers once they appear.
            application.PageAppearing += (s, page) =>
            {
                if (!AndroidHost.Renderers.TryGetValue(page, out _)) page.DescendantAdded += (_, e) => HeadlessNavigation.Enable(e.Element);
                HeadlessNavigation.Enable(page);
            };
            HeadlessNavigation.Enable(application.MainPage);
            application.SendStart();
        }

        protected override void OnPause() { base.OnPause(); _paused = true; _application?.SendSleep(); }
        protected override void OnResume() { base.OnResume(); if (_paused) { _paused = false; _application?.SendResume(); } }

        // Forms handles back first (navigation pops); otherwise the activity finishes.
        public override void OnBackPressed()
        {
            if (_application?.MainPage?.SendBackButtonPressed() == true) return;
            base.OnBackPressed();
        }
    }

    // The platform's root navigation: keeps the modal stack and marks pages platform-enabled (so alerts are sent).
    class HeadlessNavigation : INavigation
    {
        internal readonly List<Page> Modals = new List<Page>();

        // Each element that shows gets its renderer (the one exported for its type), children first, so
        // the children's renderers are in place when a parent's effects attach.
        internal static void Enable(Element e)
        {
            if (e == null) return;
            var all = new[] { e }.Concat(e.Descendants()).OfType<VisualElement>().ToList();
            foreach (var ve in all) ((IVisualElementController)ve).IsPlatformEnabled = true;
            for (int i = all.Count - 1; i >= 0; i--) AndroidHost.CreateRenderer(all[i]);
        }

        public IReadOnlyList<Page> ModalStack => Modals.ToList();
        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);
        public Task PushModalAsync(Page page, bool animated)
        {
            Modals.Add(page);
            Enable(page);
            page.DescendantAdded += (s, e) => Enable(e.Element);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);
        public Task<Page> PopModalAsync(bool animated)
        {
            if (Modals.Count == 0) throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            var p = Modals[^1];
            Modals.RemoveAt(Modals.Count - 1);
            return Task.FromResult(p);
        }

        static Exception Unsupported() => new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        public void InsertPageBefore(Page page, Page before) => throw Unsupported();
        public Task<Page> PopAsync() => throw Unsupported();
        public Task<Page> PopAsync(bool animated) => throw Unsupported();
        public Task PopToRootAsync() => throw Unsupported();
        public Task PopToRootAsync(bool animated) => throw Unsupported();
        public Task PushAsync(Page page) => throw Unsupported();
        public Task PushAsync(Page page, bool animated) => throw Unsupported();
        public void RemovePage(Page page) => throw Unsupported();
    }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self) => self.IsDefault ? AColor.Transparent
            : new AColor((byte)(self.R * 255), (byte)(self.G * 255), (byte)(self.B * 255), (byte)(self.A * 255));
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }
        void SetElement(VisualElement element);
    }

    public abstract class VisualElementRenderer<TElement> : AViewGroup, IVisualElementRenderer, IEffectControlProvider where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context) { }
        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;
        protected virtual AView EffectControl => this;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
            Element = (TElement)element;
            if (Element != null) Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
            if (Element != null) ((IElementController)Element).EffectControlProvider = this;
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }

        void IEffectControlProvider.RegisterEffect(Effect effect)
        {
            if (effect is PlatformEffect pe) { pe.SetContainer(this); pe.SetControl(EffectControl); }
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context) { }
        public TNativeView Control { get; private set; }
        protected override AView EffectControl => (AView)Control ?? this;

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            // Here the control is made as soon as an element arrives, by calling the control
            // type's constructor that takes a Context. In Xamarin.Forms, each renderer subclass
            // creates and sets its own control.
            if (e.NewElement != null && Control == null) SetNativeControl(CreateNativeControl());
            base.OnElementChanged(e);
        }

        protected virtual TNativeView CreateNativeControl() => (TNativeView)Activator.CreateInstance(typeof(TNativeView), Context);
        protected void SetNativeControl(TNativeView control) { Control = control; AddView(control); }
    }

    // The platform's renderer for elements 002 exports none for: a plain view group; images draw into an ImageView.
    public class DefaultRenderer : VisualElementRenderer<VisualElement>
    {
        public DefaultRenderer(Context context) : base(context) { }
        protected override AView EffectControl => GetChildAt(0) ?? this;

        protected override void OnElementChanged(ElementChangedEventArgs<VisualElement> e)
        {
            if (ChildCount == 0 && (e.NewElement is Image || e.NewElement is ImageButton)) AddView(new global::Android.Widget.ImageView(Context));
        }
    }

    /// <summary>
    /// These renderers add nothing to the base class: they copy none of the element's text, colours
    /// or other properties to the Android control. The Xamarin.Forms renderers of the same names
    /// keep the control in step with the element.
    /// </summary>
    public class EntryRenderer : ViewRenderer<Entry, global::Android.Widget.EditText> { public EntryRenderer(Context context) : base(context) { } }
    public class PickerRenderer : ViewRenderer<Picker, global::Android.Widget.EditText> { public PickerRenderer(Context context) : base(context) { } }
    public class DatePickerRenderer : ViewRenderer<DatePicker, global::Android.Widget.EditText> { public DatePickerRenderer(Context context) : base(context) { } }
    public class ButtonRenderer : ViewRenderer<Button, AndroidX.AppCompat.Widget.AppCompatButton> { public ButtonRenderer(Context context) : base(context) { } }
    public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView> { public LabelRenderer(Context context) : base(context) { } }

    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
    {
        public WebViewRenderer(Context context) : base(context) { }

        public void UpdateCanGoBackForward()
        {
            if (Element is IWebViewController c && Control != null) { c.CanGoBack = Control.CanGoBack(); c.CanGoForward = Control.CanGoForward(); }
        }
    }

    public abstract class PlatformEffect : PlatformEffect<AViewGroup, AView> { }
}

namespace Xamarin.Forms.Platform.Android.AppLinks
{
    public static class AndroidAppLinks
    {
        public static Activity Activity { get; private set; }
        public static void Init(Activity activity) => Activity = activity;
    }
}
