// Stand-in for Mono.Android views, widgets, graphics and web views, plus AndroidX and Material: plain view objects, nothing is drawn.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android
{
    public sealed partial class Resource
    {
        public static class Id { public const int Content = 16908290; }
    }
}

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        ViewTreeObserver _observer;
        public View(Context context) { Context = context; }
        public Context Context { get; }
        public int Id { get; set; }
        public ViewGroup Parent { get; internal set; }
        public Android.Content.Res.Resources Resources => Context?.Resources;
        public View RootView => Parent == null ? this : Parent.RootView;
        public ViewTreeObserver ViewTreeObserver => RootView == this ? _observer ??= new ViewTreeObserver() : RootView.ViewTreeObserver;
        public int Width => Context?.Resources.DisplayMetrics.WidthPixels ?? 0;
        /// <summary>
        /// Width and Height are the full screen size from the display metrics, whatever the layout,
        /// whereas an Android view reports its laid-out size and 0 before its first layout.
        /// </summary>
        public int Height => Context?.Resources.DisplayMetrics.HeightPixels ?? 0;
        public Drawable Background { get; set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public IOnTouchListener TouchListener { get; private set; }

        public void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
        public void SetOnTouchListener(IOnTouchListener l) => TouchListener = l;

        // The visible frame is the screen minus the soft keyboard (ViewTreeObserver.KeyboardHeight).
        public void GetWindowVisibleDisplayFrame(Rect outRect) => outRect.Set(0, 0, RootView.Width, RootView.Height - ViewTreeObserver.KeyboardHeight);

        public virtual View FindViewById(int id) => Id == id ? this : null;
        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public interface IOnTouchListener { bool OnTouch(View v, MotionEvent e); }
    }

    public class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        public int ChildCount => _children.Count;
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;
        public void AddView(View child) { _children.Add(child); child.Parent = this; }

        public override View FindViewById(int id)
        {
            if (Id == id) return this;
            foreach (var c in _children) { var v = c.FindViewById(id); if (v != null) return v; }
            return null;
        }
    }

    public class ViewTreeObserver : Java.Lang.Object
    {
        readonly List<IOnGlobalLayoutListener> _listeners = new List<IOnGlobalLayoutListener>();
        public int KeyboardHeight { get; set; }
        /// <summary>
        /// Listeners are only stored; nothing in this stub calls OnGlobalLayout, while Android
        /// calls it after each layout pass.
        /// </summary>
        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener l) => _listeners.Add(l);
        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener l) => _listeners.Remove(l);
        public interface IOnGlobalLayoutListener { void OnGlobalLayout(); }
    }

    public enum MotionEventActions { Up = 1 }

    // No touch reaches a view here: the device taps Forms elements, not native views.
    public class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; }
        public float RawX { get; }
        public float GetX() => 0;
    }

    [Flags] public enum GravityFlags { Right = 5 }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context _context;
        public LayoutInflater(Context context) { _context = context; }
        /// <summary>
        /// No layout resource is read: an empty ViewGroup with the resource number as its Id is
        /// made and returned even when root is given, whereas Android inflates the layout and
        /// returns root when one is passed.
        /// </summary>
        public View Inflate(int resource, ViewGroup root) { var v = new ViewGroup(_context) { Id = resource }; root?.AddView(v); return v; }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class TextView : View
    {
        readonly Drawable[] _compound = new Drawable[4];
        public TextView(Context context) : base(context) { }
        public string Text { get; set; } = "";
        public string Hint { get; set; }
        public int CurrentTextColor { get; private set; } = unchecked((int)0xDE000000);
        public int CurrentHintTextColor { get; private set; }
        public bool IncludeFontPadding { get; private set; } = true;
        public Android.Text.Method.ITransformationMethod TransformationMethod { get; set; }
        public void SetTextColor(Color color) => CurrentTextColor = color.ToArgb();
        public void SetHintTextColor(Color color) => CurrentHintTextColor = color.ToArgb();
        public void SetIncludeFontPadding(bool includepad) => IncludeFontPadding = includepad;
        public Drawable[] GetCompoundDrawables() => (Drawable[])_compound.Clone();

        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(Drawable start, Drawable top, Drawable end, Drawable bottom)
        {
            var d = new[] { start, top, end, bottom };
            for (int i = 0; i < 4; i++) { d[i]?.SetBounds(0, 0, d[i].IntrinsicWidth, d[i].IntrinsicHeight); _compound[i] = d[i]; }
        }
    }

    public class EditText : TextView { public EditText(Context context) : base(context) { } }
    public class Button : TextView { public Button(Context context) : base(context) { } }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ColorFilter ColorFilter { get; private set; }
        public void SetColorFilter(ColorFilter cf) => ColorFilter = cf;
    }
}

namespace Android.Text.Method
{
    public interface ITransformationMethod { }
    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        readonly int _argb;
        public Color(int argb) { _argb = argb; }
        public Color(byte r, byte g, byte b, byte a) { _argb = (a << 24) | (r << 16) | (g << 8) | b; }
        public int ToArgb() => _argb;
        public static implicit operator int(Color c) => c._argb;
        public static Color Transparent => new Color(0);
    }

    public class Rect : Java.Lang.Object
    {
        public int Left, Top, Right, Bottom;
        public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Width() => Right - Left;
    }

    public class Bitmap : Java.Lang.Object
    {
        public int ResourceId { get; set; }
        public int Width { get; set; } = 63;
        public int Height { get; set; } = 63;
    }

    public class ColorFilter : Java.Lang.Object { }

    public class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode) { Color = color; Mode = mode; }
        public Color Color { get; }
        public PorterDuff.Mode Mode { get; }
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode { SrcIn = 5 }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Rect Bounds { get; } = new Rect();
        /// <summary>
        /// A plain Drawable reports 63 by 63 here, where Android's base Drawable reports -1 for no
        /// intrinsic size.
        /// </summary>
        public virtual int IntrinsicWidth => 63;
        public virtual int IntrinsicHeight => 63;
        public int? Tint { get; private set; }
        public PorterDuff.Mode TintMode { get; private set; }
        public ColorFilter ColorFilter { get; private set; }
        public void SetBounds(int left, int top, int right, int bottom) => Bounds.Set(left, top, right, bottom);
        public void SetTint(int tintColor) => Tint = tintColor;
        public void SetTintMode(PorterDuff.Mode tintMode) => TintMode = tintMode;
        public void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;
    }

    public class GradientDrawable : Drawable
    {
        public Color Color { get; private set; }
        public float CornerRadius { get; private set; }
        public int StrokeWidth { get; private set; }
        public Color StrokeColor { get; private set; }
        public void SetColor(Color argb) => Color = argb;
        public void SetCornerRadius(float radius) => CornerRadius = radius;
        public void SetStroke(int width, Color color) { StrokeWidth = width; StrokeColor = color; }
    }

    public class LayerDrawable : Drawable
    {
        public LayerDrawable(Drawable[] layers) { Layers = layers; }
        public Drawable[] Layers { get; }
        public Drawable GetDrawable(int index) => Layers[index];
    }

    public class BitmapDrawable : Drawable
    {
        /// <summary>
        /// The resources are ignored, so the intrinsic size is the raw bitmap size, whereas Android
        /// scales it to the resources' screen density.
        /// </summary>
        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; }
        public Android.Views.GravityFlags Gravity { get; set; }
        public override int IntrinsicWidth => Bitmap?.Width ?? 0;
        public override int IntrinsicHeight => Bitmap?.Height ?? 0;
    }
}

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool DomStorageEnabled { get; set; }
        public bool JavaScriptEnabled { get; set; }
        public bool DatabaseEnabled { get; set; }
        public bool SupportMultipleWindows { get; private set; } = true;
        public void SetSupportMultipleWindows(bool support) => SupportMultipleWindows = support;
    }

    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
    }

    public class WebResourceError : Java.Lang.Object { }
    public class WebResourceResponse : Java.Lang.Object { }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error) { }
        public virtual void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse) { }
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;
    }

    // No page is rendered and none is loaded: there is no history to go back or forward in.
    public class WebView : Android.Views.View
    {
        public WebView(Context context) : base(context) { }
        public WebSettings Settings { get; } = new WebSettings();
        public WebViewClient Client { get; private set; } = new WebViewClient();
        public void SetWebViewClient(WebViewClient client) => Client = client;
        public bool CanGoBack() => false;
        public bool CanGoForward() => false;
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity { }
}

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatButton : Android.Widget.Button { public AppCompatButton(Context context) : base(context) { } }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Drawable GetDrawable(Context context, int id) => context.GetDrawable(id);
    }
}

namespace AndroidX.Core.App
{
    public class NotificationCompat : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            readonly Notification _n;
            public Builder(Context context, string channelId) { _n = new Notification { ChannelId = channelId }; }
            public Builder SetSmallIcon(int icon) { _n.SmallIcon = icon; return this; }
            public Builder SetContentTitle(string title) { _n.Title = title; return this; }
            public Builder SetContentText(string text) { _n.Text = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) { _n.AutoCancel = autoCancel; return this; }
            public Builder SetContentIntent(PendingIntent intent) { _n.ContentIntent = intent; return this; }
            public Notification Build() => new Notification { ChannelId = _n.ChannelId, SmallIcon = _n.SmallIcon, Title = _n.Title, Text = _n.Text, AutoCancel = _n.AutoCancel, ContentIntent = _n.ContentIntent };
        }
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        readonly NotificationManager _m;
        NotificationManagerCompat(NotificationManager m) { _m = m; }
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat((NotificationManager)AndroidHost.Ctx(context).GetSystemService(Context.NotificationService));
        public void Notify(int id, Notification notification) => _m.Notify(id, notification);
        public bool AreNotificationsEnabled() => _m.AreNotificationsEnabled();
    }
}

namespace Google.Android.Material.BottomNavigation
{
    public enum LabelVisibilityMode { LabelVisibilityAuto = -1, LabelVisibilityLabeled = 1 }

    public class BottomNavigationView : global::Android.Views.ViewGroup
    {
        public BottomNavigationView(Context context) : base(context) { }
        public LabelVisibilityMode LabelVisibilityMode { get; set; } = LabelVisibilityMode.LabelVisibilityAuto;
    }
}
