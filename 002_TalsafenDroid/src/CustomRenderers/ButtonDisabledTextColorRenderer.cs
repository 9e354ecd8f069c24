/*
 * Replaces the renderer for every Xamarin.Forms Button so that a disabled button draws its text in
 * a color from the app's resources, while an enabled button uses the element's own TextColor. The
 * color is applied when the native control is created and again on each property change, so
 * toggling IsEnabled updates it.
 */
using Android.Content;
using Talsafen.Extensions;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Talsafen.Droid.CustomRenderers;

[assembly: ExportRenderer(typeof(Button), typeof(ButtonDisabledTextColorRenderer))]
namespace Talsafen.Droid.CustomRenderers
{
    public class ButtonDisabledTextColorRenderer : ButtonRenderer
    {
        public ButtonDisabledTextColorRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            // The native control may not exist yet, and then there is nothing to color.
            if (Control == null) { return; }

            Control.SetTextColor(Element.IsEnabled ? Element.TextColor.ToAndroid() :  Resx.Colors.ButtonTextColorDisabled.ToColor().ToAndroid());

        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Control == null) { return; }

            // Runs for any property, not only IsEnabled, so a change to TextColor is also
            // re-applied.
            Control.SetTextColor(Element.IsEnabled ? Element.TextColor.ToAndroid() : Resx.Colors.ButtonTextColorDisabled.ToColor().ToAndroid());
        }

    }
}
