/*
 * Replaces the renderer for every Label in the app, not only a subclass. It turns off Android's
 * extra font padding above and below the text, so labels sit closer to their bounds.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Talsafen.Droid.CustomRenderers;
using System.Runtime.CompilerServices;
using Android.Graphics.Drawables;
using AppCompatButton = AndroidX.AppCompat.Widget.AppCompatButton;
using Android.Util;
using Android.Content.Res;

[assembly: ExportRenderer(typeof(Label), typeof(NoFontPaddingLabelRenderer))]
namespace Talsafen.Droid.CustomRenderers
{
    public class NoFontPaddingLabelRenderer : LabelRenderer
    {
        public NoFontPaddingLabelRenderer(Context context): base(context) 
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            Control?.SetIncludeFontPadding(false);
        }
    }
}
