/*
 * Wraps a KBDatePicker in the floating-placeholder base and keeps Date in step with it. The
 * constructor binds the inner picker's NullableDate two-way to Date, and binds its title, title
 * colour and text colour one-way to Placeholder, PlaceholderColor and TextColor; then it passes
 * the picker to Compose. Each Date change tells ValueChanged whether a date is set. Changes to
 * either bound go through the picker's SetRange.
 */
using System;
using Xamarin.Forms;

namespace Talsafen.Controls
{
    /// <summary>
    /// Date picker with a floating title. Date is two-way and null until a date is picked.
    /// </summary>
    public class FloatingTitleDatePicker : FloatingPlaceholderElement
    {
        /// <summary>
        /// ValueChanged gets true for any non-null date and false when Date is cleared back to
        /// null.
        /// </summary>
        public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime?), typeof(FloatingTitleDatePicker), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((FloatingTitleDatePicker)b).ValueChanged(n != null));
        /// <summary>
        /// The defaults are 1900-01-01 and 2100-12-31. A change to either bound calls
        /// OnRangeChanged, which pushes both bounds together.
        /// </summary>
        public static readonly BindableProperty MinimumDateProperty = BindableProperty.Create(nameof(MinimumDate), typeof(DateTime), typeof(FloatingTitleDatePicker), new DateTime(1900, 1, 1),
            propertyChanged: (b, o, n) => ((FloatingTitleDatePicker)b).OnRangeChanged());
        public static readonly BindableProperty MaximumDateProperty = BindableProperty.Create(nameof(MaximumDate), typeof(DateTime), typeof(FloatingTitleDatePicker), new DateTime(2100, 12, 31),
            propertyChanged: (b, o, n) => ((FloatingTitleDatePicker)b).OnRangeChanged());

        readonly KBDatePicker _picker = new KBDatePicker();

        public FloatingTitleDatePicker()
        {
            // TwoWay, so a pick in the inner picker writes back to Date and from there to whatever
            // Date is bound to.
            Bind(_picker, KBDatePicker.NullableDateProperty, nameof(Date), BindingMode.TwoWay);
            Bind(_picker, KBDatePicker.TitleProperty, nameof(Placeholder));
            Bind(_picker, KBDatePicker.TitleColorProperty, nameof(PlaceholderColor));
            Bind(_picker, DatePicker.TextColorProperty, nameof(TextColor));
            Compose(_picker);
        }

        /// <summary>
        /// Going through SetRange means the picker's DateSelected does not write NullableDate while
        /// the bounds move, so a date shifted by the new range is not taken as a pick.
        /// </summary>
        void OnRangeChanged() => _picker.SetRange(MinimumDate, MaximumDate);

        public DateTime? Date { get => (DateTime?)GetValue(DateProperty); set => SetValue(DateProperty, value); }
        public DateTime MinimumDate { get => (DateTime)GetValue(MinimumDateProperty); set => SetValue(MinimumDateProperty, value); }
        public DateTime MaximumDate { get => (DateTime)GetValue(MaximumDateProperty); set => SetValue(MaximumDateProperty, value); }
    }
}
