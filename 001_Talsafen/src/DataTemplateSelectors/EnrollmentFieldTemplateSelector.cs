/*
 * Chooses the DataTemplate for each enrollment field. It checks the field's generic value type
 * first, for state or nullable date, then the exact field name, and falls back to EntryTemplate.
 * Every template comes from a settable property, so a case whose template was never assigned
 * returns null.
 */
using Talsafen.Models;
using System;
using Xamarin.Forms;
using Talsafen.Extensions;
using Talsafen.Resx;

namespace Talsafen.DataTemplateSelectors
{
    public class EnrollmentFieldTemplateSelector : DataTemplateSelector
    {
        public DataTemplate EntryTemplate        { get; set; }
        public DataTemplate PasswordTemplate     { get; set; }
        public DataTemplate DateTemplate         { get; set; }
        public DataTemplate StateTemplate        { get; set; }
        public DataTemplate CountryTemplate      { get; set; }
        public DataTemplate PhoneTemplate        { get; set; }
        public DataTemplate EmailTemplate        { get; set; }
        public DataTemplate ZipTemplate          { get; set; }
        public DataTemplate ZipProvidenceTemplate{ get; set; }
        public DataTemplate CardNumberTemplate   { get; set; }
        public DataTemplate CardOrPhoneTemplate  { get; set; }
        public DataTemplate NumericTemplate      { get; set; }

       
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // A null item or one that is not an EnrollmentField throws rather than getting a
            // default template.
            var field = item as EnrollmentField;

            if (field == null)
                throw new Exception("Invalid item type");

            // These type checks run before the name switch, so a state or date field gets these
            // templates whatever its name is.
            if (item is EnrollmentField<StateAbbreviation>)
                return StateTemplate;

            if (item is EnrollmentField<DateTime?>)
                return DateTemplate;

            // Names match with exact case, so "Country" and "country" differ. Any unlisted name,
            // or a null Name, falls to EntryTemplate.
            switch (field.Name)
            {
                case "Country":
                    return CountryTemplate;

                case "PIN":
                case "verifyPin":
                    return PasswordTemplate;

                case "phone":
                case "mobile":
                    return PhoneTemplate;

                case "Email":
                    return EmailTemplate;

                case "Zip":
                    // AllowCanada goes through the string ToBoolean extension, so any text except
                    // zero-valued numbers or "false" selects the zip-or-province template.
                    if (!Settings.AllowCanada.ToBoolean())
                        return ZipTemplate;

                    return ZipProvidenceTemplate;

                case "cardnumber":
                    return CardNumberTemplate;

                case "phone_confirmation_token":
                    return NumericTemplate;

                case "cardorphone":
                    return CardOrPhoneTemplate;
                default: 
                    return EntryTemplate;
            }
        }
    }
}
