// Stand-in for the phone's touch screen and hardware: starts the Android app headless and takes typed commands (screen, tap, type, pick, answer, back, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Prism.Common;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;

namespace Device
{
    // The main thread's looper: posted work runs when the device pumps.
    sealed class MainLoop : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback, object)> _queue = new Queue<(SendOrPostCallback, object)>();
        readonly AutoResetEvent _signal = new AutoResetEvent(false);

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_queue) _queue.Enqueue((d, state));
            _signal.Set();
        }

        /// <summary>
        /// Send only queues the callback and returns at once. The base SynchronizationContext.Send
        /// returns only after the callback has run, but work sent here runs at the next Pump
        /// instead.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state) => Post(d, state);
        /// <summary>
        /// This returns the same context, while the base SynchronizationContext.CreateCopy makes a
        /// new plain context, so anything that copies this context still posts onto this queue.
        /// </summary>
        public override SynchronizationContext CreateCopy() => this;

        bool RunOne()
        {
            (SendOrPostCallback d, object s) item;
            lock (_queue) { if (_queue.Count == 0) return false; item = _queue.Dequeue(); }
            // What the app's code throws here goes on, as Android sends it: to the unhandled-exception handlers, and the run ends.
            item.d(item.s);
            return true;
        }

        // Runs work until nothing arrives for quietMs (no loading spinner shows, no request is on its way), at most maxMs.
        public void Pump(int quietMs = 300, int maxMs = 8000)
        {
            var start = Environment.TickCount64;
            var quietSince = Environment.TickCount64;
            while (Environment.TickCount64 - start < maxMs)
            {
                if (RunOne()) { quietSince = Environment.TickCount64; continue; }
                if (Environment.TickCount64 - quietSince >= quietMs && !((UserDialogs.Instance as UserDialogsStandIn)?.IsLoading ?? false) && Requests.InFlight == 0) return;
                _signal.WaitOne(20);
            }
        }
    }

    // The app's HTTP requests on their way (System.Net.Http's RequestStart/RequestStop events).
    sealed class Requests : System.Diagnostics.Tracing.EventListener
    {
        public static int InFlight;
        protected override void OnEventSourceCreated(System.Diagnostics.Tracing.EventSource s) { if (s.Name == "System.Net.Http") EnableEvents(s, System.Diagnostics.Tracing.EventLevel.Informational); }
        protected override void OnEventWritten(System.Diagnostics.Tracing.EventWrittenEventArgs e)
        {
            if (e.EventName == "RequestStart") Interlocked.Increment(ref InFlight);
            else if (e.EventName == "RequestStop") Interlocked.Decrement(ref InFlight);
        }
    }

    static class Program
    {
        static readonly Requests _requests = new Requests();
        static MainLoop _loop;
        static int _linksShown, _notesShown;
        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        static readonly ConditionalWeakTable<View, object> _itemOf = new ConditionalWeakTable<View, object>();

        static void Main()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentCulture = new CultureInfo("en-US");
            _loop = new MainLoop();
            SynchronizationContext.SetSynchronizationContext(_loop);
            DeviceStandIn.MainContext = _loop;
            AppDomain.CurrentDomain.UnhandledException += (s, e) => Console.WriteLine($"!! the app has stopped: {e.ExceptionObject.GetType().Name}: {(e.ExceptionObject as Exception)?.Message}");
            Run("boot", () =>
            {
                AndroidHost.StartApplication(typeof(Talsafen.Droid.KickbackApplication));
                var launcher = typeof(Talsafen.Droid.MainActivity).Assembly.GetTypes()
                    .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                AndroidHost.StartActivity(new Intent(AndroidHost.AppContext, launcher));
            });
            Console.WriteLine("ready; commands: screen, tap, type, pick, answer, back, sleep, resume, notify, message, location, offline, online, scroll, pinch, quit");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                var sp = line.IndexOf(' ');
                var cmd = (sp < 0 ? line : line.Substring(0, sp)).ToLowerInvariant();
                var arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
                if (cmd == "quit" || cmd == "exit") break;
                Run(cmd, () => Do(cmd, arg));
                Screen();
            }
            // Left by its user (quit, or the end of input), the app goes to sleep before its process ends, as on a phone.
            Run("sleep", AndroidHost.Sleep);
        }

        static void Run(string what, Action action)
        {
            _loop.Post(_ =>
            {
                try { action(); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(e.InnerException); }
                catch (Exception e) when (Own(e)) { Console.WriteLine($"! {what}: {e.GetType().Name}: {e.Message}"); Console.Error.WriteLine(e); }
            }, null);
            _loop.Pump();
        }

        // The device's own misses (nothing matches, a mistyped value) stay in the device: thrown from its code or the base library only.
        static bool Own(Exception e) => new System.Diagnostics.StackTrace(e).GetFrames().All(f => f.GetMethod()?.Module.Assembly is Assembly a && (a == typeof(Program).Assembly || a == typeof(object).Assembly));

        static void Do(string cmd, string arg)
        {
            switch (cmd)
            {
                case "screen": break;
                case "tap" when arg == "menu" && Application.Current?.MainPage is MasterDetailPage md: md.IsPresented = !md.IsPresented; break;
                case "tap" when arg == "outside" && Top() is Rg.Plugins.Popup.Pages.PopupPage popup: _ = popup.SendBackgroundClick(); break;
                case "tap" when arg == "info window":
                    {
                        var w = Markers().FirstOrDefault(m => m.marker.IsInfoWindowShown);
                        (w.native ?? throw new InvalidOperationException("no info window is open")).ClickInfoWindow(w.marker);
                        break;
                    }
                case "tap": Tap(Find(arg)); break;
                case "scroll": { var sv = Around<ScrollView>(arg); ((IScrollViewController)sv).SetScrolledPosition(sv.ScrollX, sv.ScrollY + Xamarin.Forms.Device.Info.ScaledScreenSize.Height); break; }
                case "pinch":
                    {
                        var v = Around<View>(arg, x => x.GestureRecognizers.OfType<PinchGestureRecognizer>().Any());
                        var pinch = v.GestureRecognizers.OfType<PinchGestureRecognizer>().First();
                        // This is a single pinch with a fixed scale of 1.5 at Point.Zero, where a
                        // real finger pinch sends a run of changing scale updates around the point
                        // between the fingers.
                        pinch.SendPinchStarted(v, Point.Zero);
                        pinch.SendPinch(v, 1.5, Point.Zero);
                        pinch.SendPinchEnded(v);
                        break;
                    }
                case "type": { var (el, text) = FindWithRest(arg); SetText(el, text); break; }
                case "pick": { var (el, value) = FindWithRest(arg); Pick(el, value); break; }
                case "answer": Answer(arg); break;
                case "back": AndroidHost.Back(); break;
                case "sleep": AndroidHost.Sleep(); break;
                case "resume": AndroidHost.Resume(); break;
                case "notify":
                    {
                        var i = new Intent(AndroidHost.AppContext, typeof(Talsafen.Droid.MainActivity));
                        foreach (var kv in Pairs(arg)) i.PutExtra(kv.Key, kv.Value);
                        AndroidHost.StartActivity(i);
                        break;
                    }
                case "message":
                    {
                        var data = Pairs(arg);
                        data.Remove("title", out var title);
                        data.Remove("body", out var body);
                        AndroidHost.DeliverMessage(new Firebase.Messaging.RemoteMessage(data, title ?? "Talsafen", body ?? "You have a new message"));
                        break;
                    }
                case "location":
                    {
                        var p = arg.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                        double lat = double.Parse(p[0], CultureInfo.InvariantCulture), lon = double.Parse(p[1], CultureInfo.InvariantCulture);
                        DeviceStandIn.SetLocation(lat, lon);
                        AndroidHost.DeliverLocation(lat, lon);
                        ((Plugin.Geofence.GeofenceStandIn)Plugin.Geofence.CrossGeofence.Current).ProcessLocation(lat, lon);
                        break;
                    }
                case "offline": DeviceStandIn.Network = NetworkAccess.None; break;
                case "online": DeviceStandIn.Network = NetworkAccess.Internet; break;
                default: Console.WriteLine("? unknown command " + cmd); break;
            }
        }

        static Dictionary<string, string> Pairs(string arg) => arg.Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");

        // ---- the screen ----

        static Page Top() => PageUtilities.GetTopPage();

        static IEnumerable<Element> Roots()
        {
            var top = Top();
            if (top != null) yield return top;
            if (Application.Current?.MainPage is MasterDetailPage md && md.Master != null && top != md.Master) yield return md.Master;
        }

        // Visible children, with the items of lists (ListView cells, CollectionView/CarouselView items built from their templates).
        static IEnumerable<Element> Children(Element e)
        {
            switch (e)
            {
                case ContentPage cp: return cp.Content == null ? Enumerable.Empty<Element>() : new[] { cp.Content };
                case ListView lv:
                    return ((ITemplatedItemsView<Cell>)lv).TemplatedItems.Cast<Cell>().Select(c => c is ViewCell vc ? (Element)vc.View : c).Where(x => x != null);
                case ItemsView iv: return ItemViews(iv);
                case ViewCell vc: return vc.View == null ? Enumerable.Empty<Element>() : new[] { vc.View };
                case Xamarin.Forms.Maps.Map m: return m.Pins;
            }
            return ((IElementController)e).LogicalChildren;
        }

        static IEnumerable<Element> ItemViews(ItemsView iv)
        {
            if (iv.ItemsSource == null || iv.ItemTemplate == null) return Enumerable.Empty<Element>();
            var cache = _itemViews.GetOrCreateValue(iv);
            var list = new List<Element>();
            foreach (var item in iv.ItemsSource)
            {
                if (item == null) continue;
                if (!cache.TryGetValue(item, out var v))
                {
                    var t = iv.ItemTemplate is DataTemplateSelector s ? s.SelectTemplate(item, iv) : iv.ItemTemplate;
                    v = t.CreateContent() as View;
                    if (v == null) continue;
                    v.BindingContext = item;
                    v.Parent = iv;
                    cache[item] = v;
                    _itemOf.AddOrUpdate(v, item);
                }
                list.Add(v);
            }
            return list;
        }

        static bool Visible(Element e) => !(e is VisualElement ve) || ve.IsVisible;

        static IEnumerable<(Element el, int depth)> Walk(Element e, int depth = 0)
        {
            if (e == null || !Visible(e)) yield break;
            yield return (e, depth);
            List<Element> kids;
            try { kids = Children(e).ToList(); } catch { yield break; }
            foreach (var c in kids) foreach (var x in Walk(c, depth + 1)) yield return x;
        }

        static object Prop(object o, string name)
        {
            var p = o.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            try { return p != null && p.GetIndexParameters().Length == 0 ? p.GetValue(o) : null; } catch { return null; }
        }

        static string TextOf(Element e)
        {
            if (e is Xamarin.Forms.Maps.Pin pin) return pin.Label;
            if (e is Label l && l.FormattedText != null) return string.Concat(l.FormattedText.Spans.Select(s => s.Text));
            return Prop(e, "Text") as string ?? Prop(e, "HtmlText") as string;
        }

        static bool Tappable(Element e) => e is Button || e is ImageButton || e is Xamarin.Forms.Maps.Pin || (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());

        // One line for an element worth showing, or null for plain layout.
        static string Describe(Element e)
        {
            var parts = new List<string>();
            var text = TextOf(e);
            if (!string.IsNullOrWhiteSpace(text)) parts.Add("\"" + text.Replace("\n", " ") + "\"");
            if (Prop(e, "Placeholder") is string ph && ph.Length > 0) parts.Add("placeholder=\"" + ph + "\"");
            var shown = Composite(e) ? Walk(e).Skip(1).Select(x => x.el).FirstOrDefault(x => x is Picker || x is DatePicker) ?? e : e;
            if (shown is Picker pk) parts.Add($"title=\"{pk.Title}\" selected=\"{(pk.SelectedIndex >= 0 && pk.SelectedIndex < pk.Items.Count ? pk.Items[pk.SelectedIndex] : "")}\"");
            else if (shown is DatePicker dp) parts.Add("date=" + dp.Date.ToString("yyyy-MM-dd"));
            else if (e is Switch sw) parts.Add(sw.IsToggled ? "on" : "off");
            else if (Prop(e, "IsChecked") is bool b) parts.Add(b ? "checked" : "unchecked");
            if (e is Cell cell && cell is TextCell tc && !string.IsNullOrEmpty(tc.Detail)) parts.Add("detail=\"" + tc.Detail + "\"");
            if (e is WebView wv) parts.Add("url=" + (wv.Source as UrlWebViewSource)?.Url);
            if (e is Xamarin.Forms.Maps.Pin pin && Markers().FirstOrDefault(m => m.pin == pin) is var pm && pm.marker != null)
            {
                if (Prop(pm.map, "SelectedPin") == pin) parts.Add("selected");
                if (pm.marker.IsInfoWindowShown) parts.Add("info window=\"" + pm.marker.Snippet?.Replace("\n", " ") + "\"");
            }
            if (Prop(e, "ErrorText") is string err && err.Length > 0) parts.Add("error=\"" + err + "\"");
            var id = e.AutomationId;
            if (parts.Count == 0 && id == null && !Tappable(e) && !(e is Entry || e is Editor)) return null;
            if (e is VisualElement ve && !ve.IsEnabled) parts.Add("(disabled)");
            if (Tappable(e)) parts.Add("[tap]");
            return $"{(id != null ? "#" + id + " " : "")}{e.GetType().Name} {string.Join(" ", parts)}".TrimEnd();
        }

        // A control of its own (not a plain Forms layout) that shows a value: print it once, not its insides.
        static bool Composite(Element e) => e is Layout && e.GetType().Assembly != typeof(Layout).Assembly
            && (Prop(e, "Text") != null || Prop(e, "Placeholder") != null || Prop(e, "IsChecked") != null);

        static void Screen()
        {
            var top = Top();
            Console.WriteLine($"== {top?.GetType().Name ?? "(no page)"}: \"{top?.Title}\"");
            if (top != null)
            {
                foreach (var t in top.ToolbarItems) Console.WriteLine($"  toolbar \"{t.Text}\" [tap]");
                Print(top, 0, null);
            }
            if (Application.Current?.MainPage is MasterDetailPage md && md.IsPresented && md.Master != null)
            {
                Console.WriteLine("-- menu (open)");
                Print(md.Master, 0, null);
            }
            lock (AndroidHost.Dialogs)
                foreach (var d in AndroidHost.Dialogs)
                    switch (d)
                    {
                        case Xamarin.Forms.Internals.AlertArguments a: Console.WriteLine($"  ALERT \"{a.Title}\" \"{a.Message}\" buttons: [{a.Accept}] [{a.Cancel}]"); break;
                        case Xamarin.Forms.Internals.ActionSheetArguments s: Console.WriteLine($"  ACTIONS \"{s.Title}\": {string.Join(" ", s.Buttons.Select(x => "[" + x + "]"))} [{s.Cancel}] [{s.Destruction}]"); break;
                        case Xamarin.Forms.Internals.PromptArguments p: Console.WriteLine($"  PROMPT \"{p.Title}\" \"{p.Message}\" buttons: [{p.Accept}] [{p.Cancel}]"); break;
                    }
            if (UserDialogs.Instance is UserDialogsStandIn ud)
            {
                if (ud.IsLoading) Console.WriteLine($"  LOADING \"{ud.LoadingTitle}\"");
                if (ud.CurrentToast != null) Console.WriteLine($"  TOAST \"{ud.CurrentToast.Message}\"");
                foreach (var p in ud.PendingDialogs) Console.WriteLine($"  {(p.IsPrompt ? "PROMPT" : "CONFIRM")} \"{p.Title}\" \"{p.Message}\" buttons: [{p.OkText}] [{p.CancelText}]");
            }
            lock (DeviceStandIn.OpenedUris)
                for (; _linksShown < DeviceStandIn.OpenedUris.Count; _linksShown++) Console.WriteLine("  OPENED " + DeviceStandIn.OpenedUris[_linksShown]);
            for (; _notesShown < AndroidHost.Notifications.Count; _notesShown++) Console.WriteLine("  NOTIFICATION " + AndroidHost.Notifications[_notesShown]);
            if (_notesShown > AndroidHost.Notifications.Count) _notesShown = AndroidHost.Notifications.Count;
        }

        static void Print(Element e, int depth, Element owner)
        {
            if (e == null || !Visible(e)) return;
            var line = e is Page ? null : Describe(e);
            var composite = Composite(e);
            if (owner != null)
            {
                // Inside a composite control only its own labels that add something (errors, hints) show.
                if (e is Label && line != null && TextOf(e) != TextOf(owner) && TextOf(e) != Prop(owner, "Placeholder") as string && Prop(owner, "ErrorText") as string != TextOf(e))
                    Console.WriteLine(new string(' ', 2 * depth + 2) + line);
            }
            else if (line != null) Console.WriteLine(new string(' ', 2 * depth + 2) + line);
            if (line != null && owner == null) depth++;
            List<Element> kids;
            try { kids = Children(e).ToList(); } catch { return; }
            foreach (var c in kids) Print(c, depth, owner ?? (composite ? e : null));
        }

        // ---- finding ----

        // "<id|text|placeholder>", or "<...>@N" for the Nth element that matches.
        static Element Find(string q)
        {
            int nth = 1, at = q.LastIndexOf('@');
            if (at > 0 && int.TryParse(q.Substring(at + 1), out var n)) { nth = n; q = q.Substring(0, at); }
            var all = Roots().SelectMany(r => Walk(r)).Select(x => x.el).ToList();
            var hits = all.Where(e => e.AutomationId == q).ToList();
            if (hits.Count < nth) hits = all.Where(e => Same(TextOf(e), q) || Same(Prop(e, "Placeholder") as string, q) || (e is Picker p && Same(p.Title, q)))
                .Where(e => !Inside(e)).ToList();
            if (hits.Count < nth) hits = all.Where(e => TextOf(e)?.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            if (hits.Count < nth) hits = all.Where(e => e.GetType().Name == q).ToList();
            var el = hits.Count >= nth ? hits[nth - 1] : Top()?.ToolbarItems.FirstOrDefault(t => Same(t.Text, q));
            if (el == null) throw new InvalidOperationException($"nothing on screen matches \"{q}\"");
            return el;
        }

        // The element named and then those holding it, or (with no name) everything on screen: the first T that fits.
        static T Around<T>(string q, Func<T, bool> fits = null) where T : Element
        {
            var all = q.Length == 0 ? Roots().SelectMany(r => Walk(r)).Select(x => x.el) : Up(Find(q));
            return all.OfType<T>().FirstOrDefault(fits ?? (_ => true)) ?? throw new InvalidOperationException($"no {typeof(T).Name} there");
        }

        static IEnumerable<Element> Up(Element e) { for (; e != null; e = e.Parent) yield return e; }
        // The markers that the renderers of the maps on screen placed on their (stand-in) GoogleMaps, with their pins.
        static IEnumerable<(Xamarin.Forms.Maps.Map map, Android.Gms.Maps.GoogleMap native, Android.Gms.Maps.Model.Marker marker, Xamarin.Forms.Maps.Pin pin)> Markers() =>
            from map in Roots().SelectMany(r => Walk(r)).Select(x => x.el).OfType<Xamarin.Forms.Maps.Map>()
            let native = AndroidHost.Renderers.TryGetValue(map, out var r) ? (Prop(r, "Control") as Android.Gms.Maps.MapView)?.Map : null
            where native != null
            from marker in native.Markers
            select (map, native, marker, map.Pins.FirstOrDefault(p => p.Label == marker.Title && p.Position.Latitude == marker.Position.Latitude && p.Position.Longitude == marker.Position.Longitude));

        static bool Inside(Element e) { for (var p = e.Parent; p != null; p = p.Parent) if (Composite(p)) return true; return false; }

        static bool Same(string a, string b) => a != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

        // "<id|text> <value>": the longest leading words that name an element, the rest is the value.
        static (Element, string) FindWithRest(string arg)
        {
            var words = arg.Split(' ');
            for (int n = words.Length - 1; n >= 1; n--)
            {
                try { return (Find(string.Join(" ", words.Take(n))), string.Join(" ", words.Skip(n))); }
                catch (InvalidOperationException) { }
            }
            throw new InvalidOperationException($"nothing on screen matches \"{arg}\"");
        }

        // ---- acting ----

        static void Tap(Element el)
        {
            for (var e = el; e != null; e = e.Parent)
            {
                if (e is VisualElement ve && !ve.IsEnabled) { Console.WriteLine("! disabled"); return; }
                switch (e)
                {
                    case Xamarin.Forms.Maps.Pin pin: var pm = Markers().First(m => m.pin == pin); pm.native.ClickMarker(pm.marker); return;
                    case Button b: b.SendClicked(); return;
                    case ImageButton ib: ib.SendClicked(); return;
                    case MenuItem mi: ((IMenuItemController)mi).Activate(); return;
                    case Cell c when c.Parent is ListView lv:
                        var idx = ((ITemplatedItemsView<Cell>)lv).TemplatedItems.IndexOf(c);
                        ((IListViewController)lv).NotifyRowTapped(idx, c);
                        return;
                }
                if (e is View v)
                {
                    var tap = v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    if (tap != null) { tap.SendTapped(v); return; }
                    if (v.Parent is ViewCell vc && vc.Parent is ListView) { Tap(vc); return; }
                    if (_itemOf.TryGetValue(v, out var item) && v.Parent is SelectableItemsView sv)
                    {
                        sv.SelectedItem = item;
                        return;
                    }
                    if (_itemOf.TryGetValue(v, out var citem) && v.Parent is CarouselView car) { car.CurrentItem = citem; return; }
                }
                if (Prop(e, "Command") is System.Windows.Input.ICommand cmd)
                {
                    var p = Prop(e, "CommandParameter");
                    if (cmd.CanExecute(p)) cmd.Execute(p);
                    return;
                }
                if (Prop(e, "IsChecked") is bool ch) { e.GetType().GetProperty("IsChecked").SetValue(e, !ch); return; }
            }
            Console.WriteLine("! nothing to tap there");
        }

        static void SetText(Element el, string text)
        {
            // The camera: "type ZXingScannerView <code>" holds a code with that text in front of it.
            if (el is ZXing.Net.Mobile.Forms.ZXingScannerView scanner) { if (!scanner.DeliverScan(text)) Console.WriteLine("! not scanning"); return; }
            var target = Prop(el, "Text") is string || el.GetType().GetProperty("Text")?.PropertyType == typeof(string) && el.GetType().GetProperty("Text").CanWrite
                ? el : Walk(el).Select(x => x.el).FirstOrDefault(e => e is InputView);
            if (target == null) throw new InvalidOperationException("not a text field");
            // As a finger does: into the field, the text, then on to the next one (its Unfocused checks run).
            var input = Walk(target).Select(x => x.el).OfType<InputView>().FirstOrDefault() as IVisualElementController;
            input?.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            target.GetType().GetProperty("Text").SetValue(target, text);
            input?.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        }

        static void Pick(Element el, string value)
        {
            var target = Walk(el).Select(x => x.el).FirstOrDefault(e => e is Picker || e is DatePicker || e is Switch || e is Xamarin.Forms.CheckBox || Prop(e, "IsChecked") is bool)
                ?? throw new InvalidOperationException("nothing to pick there");
            bool On() => value.ToLowerInvariant() is "on" or "true" or "yes" or "1" or "checked";
            switch (target)
            {
                case Picker p:
                    var i = p.Items.ToList().FindIndex(x => Same(x, value));
                    if (i < 0) i = p.Items.ToList().FindIndex(x => x?.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0);
                    if (i < 0) throw new InvalidOperationException("no such item; items: " + string.Join(", ", p.Items));
                    p.SelectedIndex = i;
                    break;
                case DatePicker d: d.Date = DateTime.Parse(value, CultureInfo.InvariantCulture); break;
                case Switch s: s.IsToggled = On(); break;
                default: target.GetType().GetProperty("IsChecked").SetValue(target, On()); break;
            }
        }

        // "answer <button>" or "answer <button> <text>" for prompts.
        static void Answer(string arg)
        {
            object d;
            lock (AndroidHost.Dialogs) d = AndroidHost.Dialogs.LastOrDefault();
            var words = arg.Split(' ');
            for (int n = words.Length; n >= 1; n--)
            {
                string button = string.Join(" ", words.Take(n)), text = string.Join(" ", words.Skip(n));
                switch (d)
                {
                    case Xamarin.Forms.Internals.AlertArguments a:
                        if (Same(a.Accept, button)) { a.SetResult(true); return; }
                        if (Same(a.Cancel, button)) { a.SetResult(false); return; }
                        break;
                    case Xamarin.Forms.Internals.ActionSheetArguments s:
                        var hit = s.Buttons.Concat(new[] { s.Cancel, s.Destruction }).FirstOrDefault(x => Same(x, button));
                        if (hit != null) { s.SetResult(hit); return; }
                        break;
                    case Xamarin.Forms.Internals.PromptArguments p:
                        if (Same(p.Accept, button)) { p.SetResult(text); return; }
                        if (Same(p.Cancel, button)) { p.SetResult(null); return; }
                        break;
                }
                if (d == null && (UserDialogs.Instance as UserDialogsStandIn)?.Answer(button, text) == true) return;
            }
            throw new InvalidOperationException("no open dialog has the button \"" + arg + "\"");
        }
    }
}
