/*
 * Extends DatePicker with the shared border properties, a title with its colour, and NullableDate
 * kept next to the base Date. A user pick raises DateSelected, which copies the new date into
 * NullableDate. A non-null NullableDate set from outside is copied into Date. SetRange raises a
 * flag so that date changes caused by moving the bounds do not reach NullableDate.
 */
using System;
using Xamarin.Forms;

namespace Talsafen.Controls
{
    /// <summary>
    /// DatePicker with a rounded border, a Title shown while no date is set, and NullableDate,
    /// which stays null until a date is picked or set.
    /// </summary>
    public class KBDatePicker : DatePicker, IBorderedElement
    {
        /// <summary>
        /// These are the same BindableProperty objects as in BorderedElement, so this type, KBEntry
        /// and KBPicker all expose identical border properties.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BorderedElement.BorderColorProperty;
        public static readonly BindableProperty CornerRadiusProperty = BorderedElement.CornerRadiusProperty;
        public static readonly BindableProperty BorderWidthProperty = BorderedElement.BorderWidthProperty;
        public static readonly BindableProperty PaddingProperty = BorderedElement.PaddingProperty;
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(KBDatePicker));
        public static readonly BindableProperty TitleColorProperty = BindableProperty.Create(nameof(TitleColor), typeof(Color), typeof(KBDatePicker), Color.Default);
        /// <summary>
        /// Null is not copied. Clearing NullableDate leaves the base Date on its last value, so
        /// only NullableDate tells whether a date has been set.
        /// </summary>
        public static readonly BindableProperty NullableDateProperty = BindableProperty.Create(nameof(NullableDate), typeof(DateTime?), typeof(KBDatePicker), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => { if (n is DateTime date) ((KBDatePicker)b).Date = date; });

        /// <summary>
        /// True only while SetRange runs.
        /// </summary>
        bool _settingRange;

        public KBDatePicker()
        {
            // Setting NullableDate triggers its change handler, which sets Date to the value Date
            // already holds, so no second DateSelected follows.
            DateSelected += (s, e) => { if (!_settingRange) NullableDate = e.NewDate; };
        }

        /// <summary>
        /// A new range moves a date outside it into range, which is no pick, so NullableDate stays.
        /// </summary>
        public void SetRange(DateTime minimum, DateTime maximum)
        {
            // The flag is raised before both assignments. For example, with Date at 2000-01-01 and
            // a new minimum of 2005-01-01, Date moves into range but NullableDate keeps its value.
            _settingRange = true;
            MinimumDate = minimum;
            MaximumDate = maximum;
            _settingRange = false;
        }

        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public float BorderWidth { get => (float)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Color TitleColor { get => (Color)GetValue(TitleColorProperty); set => SetValue(TitleColorProperty, value); }
        public DateTime? NullableDate { get => (DateTime?)GetValue(NullableDateProperty); set => SetValue(NullableDateProperty, value); }
    }
}
