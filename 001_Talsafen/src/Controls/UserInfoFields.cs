/*
 * Builds the address and contact form from view model field objects looked up by name. Each
 * control binds its value to "<field>.Value", and its error text, label, visibility and enabled
 * state to the matching members of the same field. The static helpers Entry, Picker, Bind and
 * ChainFocus are also used by other forms. After all children are added, ChainFocus links each one
 * to the next for focus order.
 */
using Xamarin.Forms;

namespace Talsafen.Controls
{
    /// <summary>
    /// Address and contact fields of the member, each bound to the view model's EnrollmentField
    /// of the same name (Address1, City, State, Zip, Email, Mobile).
    /// </summary>
    public class UserInfoFields : StackLayout
    {
        public UserInfoFields()
        {
            AutomationId = Helpers.AutomationId.USER_INFO_FIELDS;
            Spacing = 10;
            Children.Add(Entry("Address1", Helpers.AutomationId.USER_INFO_ADDRESS1_ENTRY));
            Children.Add(Entry("City", Helpers.AutomationId.USER_INFO_CITY_ENTRY));
            // "States" is the view model list that fills the picker; "State" is the member of each
            // item that is shown.
            Children.Add(Picker("State", "States", Helpers.AutomationId.USER_INFO_STATE_PICKER, "State"));
            Children.Add(Entry("Zip", Helpers.AutomationId.USER_INFO_ZIP_ENTRY, Keyboard.Numeric));
            // Also stored in a property so outer code can reach the email entry.
            Children.Add(EmailAddressEntry = Entry("Email", Helpers.AutomationId.USER_INFO_EMAIL_ENTRY, Keyboard.Email));
            Children.Add(Entry("Mobile", Helpers.AutomationId.USER_INFO_MOBILE_ENTRY, Keyboard.Telephone));
            ChainFocus(this);
        }

        public FloatingPlaceholderEntry EmailAddressEntry { get; }

        /// <summary>
        /// A null keyboard falls back to Keyboard.Default.
        /// </summary>
        internal static FloatingPlaceholderEntry Entry(string field, string automationId, Keyboard keyboard = null)
        {
            var entry = Bind(new FloatingPlaceholderEntry { Keyboard = keyboard ?? Keyboard.Default }, field, automationId);
            entry.SetBinding(FloatingPlaceholderEntry.TextProperty, field + ".Value");
            return entry;
        }

        internal static FloatingTitlePicker Picker(string field, string items, string automationId, string display = null)
        {
            var picker = Bind(new FloatingTitlePicker { ItemDisplayBinding = display }, field, automationId);
            picker.SetBinding(FloatingTitlePicker.ItemsSourceProperty, items);
            picker.SetBinding(FloatingTitlePicker.SelectedItemProperty, field + ".Value");
            return picker;
        }

        /// <summary>
        /// All paths are relative to the view's inherited binding context; for example, field "Zip"
        /// gives "Zip.ErrorText", "Zip.Label", "Zip.IsVisible" and "Zip.IsEnabled".
        /// </summary>
        internal static T Bind<T>(T view, string field, string automationId) where T : FloatingPlaceholderElement
        {
            view.AutomationId = automationId;
            view.SetBinding(ValidatableElement.EnrollmentFieldProperty, field);
            view.SetBinding(ValidatableElement.ErrorTextProperty, field + ".ErrorText");
            view.SetBinding(FloatingPlaceholderElement.PlaceholderProperty, field + ".Label");
            view.SetBinding(IsVisibleProperty, field + ".IsVisible");
            view.SetBinding(IsEnabledProperty, field + ".IsEnabled");
            return view;
        }

        internal static void ChainFocus(StackLayout stack)
        {
            // The loop stops one short, so the last child has no NextFocus; with six children it
            // links 0→1 through 4→5. Every child must be a ValidatableElement, or the cast throws.
            for (int i = 0; i < stack.Children.Count - 1; i++)
                ((ValidatableElement)stack.Children[i]).NextFocus = stack.Children[i + 1];
        }
    }
}
