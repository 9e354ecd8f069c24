/*
 * Keeps a KBPicker's selected index and the outer SelectedItem in step in both directions. When
 * the user picks, the index is looked up in ItemsSource and the item is stored in SelectedItem.
 * When SelectedItem or ItemsSource changes, the item's position in the list is pushed back to the
 * picker as its index. The _syncing flag marks these pushes so the picker's own
 * SelectedIndexChanged does not echo them back.
 */
using System.Collections;
using Xamarin.Forms;

namespace Talsafen.Controls
{
    /// <summary>
    /// Picker with a floating title. SelectedItem is two-way and survives ItemsSource arriving
    /// after it; ItemDisplayBinding is the path of the shown member (e.g. "State").
    /// </summary>
    public class FloatingTitlePicker : FloatingPlaceholderElement
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(FloatingTitlePicker),
            propertyChanged: (b, o, n) => ((FloatingTitlePicker)b).OnItemsSourceChanged());
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(FloatingTitlePicker), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((FloatingTitlePicker)b).OnSelectedItemChanged());
        /// <summary>
        /// A path string becomes a new Binding on the inner picker; null clears it, and the picker
        /// then shows each item by its ToString.
        /// </summary>
        public static readonly BindableProperty ItemDisplayBindingProperty = BindableProperty.Create(nameof(ItemDisplayBinding), typeof(string), typeof(FloatingTitlePicker),
            propertyChanged: (b, o, n) => ((FloatingTitlePicker)b)._picker.ItemDisplayBinding = n is string path ? new Binding(path) : null);

        readonly KBPicker _picker = new KBPicker();
        /// <summary>
        /// True only while this class is setting the inner picker's index itself.
        /// </summary>
        bool _syncing;

        public FloatingTitlePicker()
        {
            Bind(_picker, Picker.TitleProperty, nameof(Placeholder));
            Bind(_picker, Picker.TitleColorProperty, nameof(PlaceholderColor));
            Bind(_picker, Picker.TextColorProperty, nameof(TextColor));
            // The handler reads the item through ItemsSource by position: for example, index 2
            // stores ItemsSource[2] in SelectedItem.
            _picker.SelectedIndexChanged += (s, e) =>
            {
                // -1 comes from a list being replaced, not from the user.
                if (!_syncing && _picker.SelectedIndex >= 0)
                    SelectedItem = ItemsSource[_picker.SelectedIndex];
            };
            Compose(_picker);
        }

        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public string ItemDisplayBinding { get => (string)GetValue(ItemDisplayBindingProperty); set => SetValue(ItemDisplayBindingProperty, value); }

        void OnItemsSourceChanged()
        {
            // Raised before both steps, so the index reset caused by replacing the list and the
            // restored index are both ignored by the handler.
            _syncing = true;
            _picker.ItemsSource = ItemsSource;
            // If SelectedItem arrived first and sits at position 3 in the new list, the index
            // becomes 3. If the item is absent or ItemsSource is null, the index is -1 and nothing
            // shows, but SelectedItem itself is kept.
            _picker.SelectedIndex = ItemsSource?.IndexOf(SelectedItem) ?? -1;
            _syncing = false;
        }

        void OnSelectedItemChanged()
        {
            _syncing = true;
            _picker.SelectedIndex = ItemsSource?.IndexOf(SelectedItem) ?? -1;
            _syncing = false;
            // Reports whether an item is set, even when that item is not in the current list.
            ValueChanged(SelectedItem != null);
        }
    }
}
