/*
 * Android side of the shared ImageTintEffect. When attached, it finds the shared effect on the
 * element and recolors the native ImageView with that effect's TintColor.
 */
using Android.Graphics;
using Android.Widget;
using Talsafen.Effects;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("com.calrivio")]
[assembly: ExportEffect(typeof(Talsafen.Droid.Effects.ImageTintEffect), "ImageTintEffect")]
namespace Talsafen.Droid.Effects
{
    public class ImageTintEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            try
            {
                var effect = Element.Effects.FirstOrDefault(e => e is Talsafen.Effects.ImageTintEffect) as Talsafen.Effects.ImageTintEffect;
                // If no matching shared effect is found, or the control is not an ImageView, the
                // image is left as it is.
                if (effect == null || !(Control is ImageView image)) { return; }

                // SrcIn keeps the image's alpha and replaces its colors with the tint, so an icon
                // on a transparent background becomes a solid shape in the tint color.
                var colorFilter = new PorterDuffColorFilter(effect.TintColor.ToAndroid(), PorterDuff.Mode.SrcIn );
                // Any exception during lookup or tinting is ignored, and the image then stays
                // untinted.
                image.SetColorFilter(colorFilter);
            }
            catch (Exception) { }
        }

        protected override void OnDetached()
        {
        }
    }
}
