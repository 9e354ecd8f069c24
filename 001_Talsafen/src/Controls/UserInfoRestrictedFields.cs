using Xamarin.Forms;

namespace Talsafen.Controls
{
    /// <summary>
    /// Name and birth date of the member, bound to the view model's Prefix, FirstName,
    /// LastName and BirthDate fields; each field's IsEnabled decides if it can change.
    /// </summary>
    public class UserInfoRestrictedFields : StackLayout
    {
        public UserInfoRestrictedFields()
        {
            Spacing = 10;
            Children.Add(UserInfoFields.Picker("Prefix", "Prefixes", Helpers.AutomationId.ENROLLMENT_PREFIX_PICKER));
            Children.Add(UserInfoFields.Entry("FirstName", Helpers.AutomationId.ENROLLMENT_FIRST_NAME_ENTRY));
            Children.Add(UserInfoFields.Entry("LastName", Helpers.AutomationId.ENROLLMENT_LAST_NAME_ENTRY));
            var birthDate = UserInfoFields.Bind(new FloatingTitleDatePicker(), "BirthDate", "BirthDatePicker");
            birthDate.SetBinding(FloatingTitleDatePicker.DateProperty, "BirthDate.Value");
            birthDate.SetBinding(FloatingTitleDatePicker.MaximumDateProperty, "MaximumDate");
            Children.Add(birthDate);
            UserInfoFields.ChainFocus(this);
        }
    }
}
