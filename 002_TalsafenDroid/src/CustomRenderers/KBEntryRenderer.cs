/*
 * Gives the custom entry a rounded, bordered background and padding scaled for screen density on
 * Android. OnElementChanged creates the GradientDrawable once. OnElementPropertyChanged later
 * edits that same drawable when the border colour, border width or corner radius changes, and
 * resets the padding when it changes. The background must therefore stay a GradientDrawable for
 * those updates to take effect.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Talsafen.Controls;
using Talsafen.Droid.CustomRenderers;

[assembly: ExportRenderer(typeof(KBEntry), typeof(KBEntryRenderer))]
namespace Talsafen.Droid.CustomRenderers
{
    public class KBEntryRenderer : EntryRenderer
    {
        public KBEntryRenderer(Context context) : base(context)
        {
            
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // Plain entries are skipped, so only KBEntry elements receive this styling.
            if (Control is null || !(Element is KBEntry element)) return; 
            
            var gradientDrawable = new GradientDrawable();
            gradientDrawable.SetColor(element.BackgroundColor.ToAndroid());
            // The radius goes to the drawable as it is, without the density scaling applied to the
            // border and padding.
            gradientDrawable.SetCornerRadius(element.CornerRadius);
            gradientDrawable.SetStroke((int)(element.BorderWidth * Context.Resources.DisplayMetrics.Density), element.BorderColor.ToAndroid());
            Control.Background = gradientDrawable;

            // Padding is in device-independent units, so at density 3.0 a Left value of 8 becomes
            // 24 px.
            var scale = Context.Resources.DisplayMetrics.Density;
            Control.SetPadding(
                (int)(element.Padding.Left * scale),
                (int)(element.Padding.Top * scale),
                (int)(element.Padding.Right * scale),
                (int)(element.Padding.Bottom * scale));
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control is null || !(Element is KBEntry element)) return;
           
            var gradientDrawable = (Control.Background as GradientDrawable);
            switch (e.PropertyName)
            {
                // Colour and width both feed SetStroke, so a change to either one re-applies both
                // values together.
                case nameof(element.BorderColor):
                    gradientDrawable.SetStroke((int)(element.BorderWidth * Context.Resources.DisplayMetrics.Density), element.BorderColor.ToAndroid());
                    break;
                case nameof(element.CornerRadius):
                    gradientDrawable.SetCornerRadius(element.CornerRadius);
                    break;
                case nameof(element.BorderWidth):
                    gradientDrawable.SetStroke((int)(element.BorderWidth * Context.Resources.DisplayMetrics.Density), element.BorderColor.ToAndroid());
                    break;
                case nameof(element.Padding):
                    var scale = Context.Resources.DisplayMetrics.Density;
                    Control.SetPadding(
                        (int)(element.Padding.Left * scale),
                        (int)(element.Padding.Top * scale),
                        (int)(element.Padding.Right * scale),
                        (int)(element.Padding.Bottom * scale));
                    break;
            }
        }
    }
}
