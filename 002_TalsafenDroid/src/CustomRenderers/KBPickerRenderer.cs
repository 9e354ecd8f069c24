/*
 * Styles the custom picker on Android with a rounded, bordered background and an optional tinted
 * icon on its right edge. OnElementChanged builds a GradientDrawable. When the element names a
 * drawable resource that can be found, it stacks the drawable under the icon in a LayerDrawable;
 * otherwise the gradient alone becomes the background. OnElementPropertyChanged finds the gradient
 * again in either form and edits it in place, so layer 0 must stay the gradient. GetImage turns a
 * resource name into a tinted, right-aligned bitmap drawable, or returns null.
 */
using System.ComponentModel;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.Core.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Talsafen.Controls;
using Talsafen.Droid.CustomRenderers;

[assembly: ExportRenderer(typeof(KBPicker), typeof(KBPickerRenderer))]
namespace Talsafen.Droid.CustomRenderers
{
    public class KBPickerRenderer : PickerRenderer
    {
        public KBPickerRenderer(Context context) : base(context)
        {
            
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            if (Control is null || !(Element is KBPicker element)) return;
            
            var gradientDrawable = new GradientDrawable();
            gradientDrawable.SetColor(element.BackgroundColor.ToAndroid());
            gradientDrawable.SetCornerRadius(element.CornerRadius);
            gradientDrawable.SetStroke((int)(element.BorderWidth * Context.Resources.DisplayMetrics.Density), element.BorderColor.ToAndroid());
            Control.Background = gradientDrawable;

            // A null result means there is no usable icon, either because no name was set or
            // because the name matched no drawable.
            var bitmapDrawable = GetImage(element.Image);
            if (bitmapDrawable is null) Control.Background = gradientDrawable;
            else
            {
                Drawable[] layers = { gradientDrawable, GetImage(element.Image) };
                // Layers are drawn in array order, so the icon is painted on top of the border
                // background.
                var layerDrawable = new LayerDrawable(layers);
                Control.Background = layerDrawable;
            }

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
            if (Control is null || !(Element is KBPicker element)) return;
           
            // When an icon is present, the background is a LayerDrawable whose first layer is the
            // border drawable.
            var gradientDrawable = Control.Background as GradientDrawable ?? (Control.Background as LayerDrawable)?.GetDrawable(0) as GradientDrawable;
            switch (e.PropertyName)
            {
                case nameof(element.BorderColor):
                    // The null-conditional call skips the update when the background is neither of
                    // the two expected forms.
                    gradientDrawable?.SetStroke((int)(element.BorderWidth * Context.Resources.DisplayMetrics.Density), element.BorderColor.ToAndroid());
                    break;
                case nameof(element.CornerRadius):
                    gradientDrawable?.SetCornerRadius(element.CornerRadius);
                    break;
                case nameof(element.BorderWidth):
                    gradientDrawable?.SetStroke((int)(element.BorderWidth * Context.Resources.DisplayMetrics.Density), element.BorderColor.ToAndroid());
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

        /// <summary>
        /// Looks up a drawable by resource name, not by file path, and wraps its bitmap in a new
        /// drawable. Returns null when the name is blank or cannot be found.
        /// </summary>
        private BitmapDrawable GetImage(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return null;
            try
            {
                // An unknown name yields identifier 0, which GetDrawable rejects with
                // Resources.NotFoundException; the catch below handles that case.
                Drawable d = ContextCompat.GetDrawable(this.Context, this.Resources.GetIdentifier(path, "drawable", this.Context.PackageName));
                Bitmap bitmap = (d as BitmapDrawable)?.Bitmap;
                BitmapDrawable resizedImage = new BitmapDrawable(this.Resources, bitmap);
                // Right gravity draws the bitmap at its own size against the right edge instead of
                // stretching it across the control.
                resizedImage.Gravity = GravityFlags.Right;

                // set the color of the icon in the Picker to the Entry text color
                PorterDuffColorFilter filter = new PorterDuffColorFilter((Element as KBPicker).ImageTintColor.ToAndroid(), PorterDuff.Mode.SrcIn);
                // SrcIn keeps the icon's shape but replaces all its colours with the tint, so one
                // image can serve any colour scheme.
                resizedImage.SetColorFilter(filter);

                return resizedImage;
            }
            catch (Resources.NotFoundException)
            {
                return null;
            }
        }
    }
}
