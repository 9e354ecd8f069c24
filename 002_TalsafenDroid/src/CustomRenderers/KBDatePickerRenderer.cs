/*
 * Draws a rounded, bordered background for the custom date picker on Android and keeps it in step
 * with the element. OnElementChanged builds a GradientDrawable from the element's colour, corner
 * radius and border, applies padding scaled for screen density, and subscribes a DateSelected
 * handler. OnElementPropertyChanged then edits that same drawable, the padding, the hint or the
 * text as single properties change. The title doubles as hint text, and the text is blanked when
 * no date is set so that the hint shows through.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Talsafen.Controls;
using Talsafen.Droid.CustomRenderers;

[assembly: ExportRenderer(typeof(KBDatePicker), typeof(KBDatePickerRenderer))]
namespace Talsafen.Droid.CustomRenderers
{
    public class KBDatePickerRenderer : DatePickerRenderer
    {
        /// <summary>
        /// Kept in a field so the exact delegate can be unsubscribed from the old element when the
        /// renderer gets a new one, since a fresh lambda would not match.
        /// </summary>
        EventHandler<DateChangedEventArgs> _dateSelected;

        public KBDatePickerRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);
            // The handler set below leaves the old element when the renderer moves on.
            if (e.OldElement != null) e.OldElement.DateSelected -= _dateSelected;
            // Nothing is styled if the native control is missing or the element is a plain
            // DatePicker rather than a KBDatePicker.
            if (Control is null || !(Element is KBDatePicker picker)) return;

            var gradientDrawable = new GradientDrawable();
            gradientDrawable.SetColor(picker.BackgroundColor.ToAndroid());
            gradientDrawable.SetCornerRadius(picker.CornerRadius);
            // Border width is given in device-independent units and converted to pixels. At
            // density 2.0 a width of 1.5 becomes 3 px, and because the int cast truncates, 1.5 at
            // density 1.5 gives 2 px.
            gradientDrawable.SetStroke((int)(picker.BorderWidth * Context.Resources.DisplayMetrics.Density), picker.BorderColor.ToAndroid());
            Control.Background = gradientDrawable;

            Control.SetHintTextColor(picker.TitleColor.ToAndroid());

            Element.DateSelected += _dateSelected = (sender, ea) =>
            {
                // DateTime.MinValue is treated as "no date", so the title is written as the text
                // in place of a date.
                if (ea.NewDate == DateTime.MinValue)
                {
                    Control.Text = picker.Title;
                }
            };

            var scale = Context.Resources.DisplayMetrics.Density;
            Control.SetPadding(
                (int)(picker.Padding.Left * scale),
                (int)(picker.Padding.Top * scale),
                (int)(picker.Padding.Right * scale),
                (int)(picker.Padding.Bottom * scale));
        }

        /// <summary>
        /// Relies on the background still being the GradientDrawable set in OnElementChanged,
        /// because border, radius and padding changes edit it in place rather than rebuilding it.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (!(Control is null) && Element is KBDatePicker element)
            {
                var gradientDrawable = Control.Background as GradientDrawable;
                switch (e.PropertyName)
                {
                    // "Renderer" is raised when a renderer is attached to the element, which is
                    // the first point at which the hint can be set.
                    case "Renderer":
                        // These controls have no placeholder, so the title is shown as the hint.
                        if (!string.IsNullOrWhiteSpace(element.Title))
                        {
                            Control.Hint = element.Title;
                            Control.Text = ""; // text is required to get the hint to display correctly
                        }
                        break;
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
                    // Only the cleared case is handled here; the text for a new date is left to
                    // the base renderer.
                    case nameof(element.NullableDate):
                        if (!element.NullableDate.HasValue)
                        {
                            // the text cannot be null. we need the control to be blank if there's no text.
                            Control.Text = "";
                        }
                        break;
                    case nameof(element.Title):
                        Control.Hint = element.Title;
                        break;
                }
            }
        }
    }
}
