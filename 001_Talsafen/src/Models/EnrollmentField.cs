/*
 * Holds one form field's label, state flags and value, with change notification through
 * BindableBase, and validates the value by running each ValidationAttribute in Validators. The
 * untyped base gives forms and validation a common type. EnrollmentField<T> stores the typed Value
 * and returns it through GetValue. Setting Value raises PropertyChanged first and then the
 * OnValueChanged callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Newtonsoft.Json;
using Prism.Mvvm;

namespace Talsafen.Models
{
    /// <summary>
    /// One sign-up or profile field: its label, flags, validators and the error shown under it.
    /// Validator.TryValidateObject runs the Validators through IValidatableObject.
    /// </summary>
    public abstract class EnrollmentField : BindableBase, IValidatableObject
    {
        string name;
        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        string label;
        public string Label
        {
            get => label;
            set => SetProperty(ref label, value);
        }

        string errorText;
        [JsonIgnore]
        public string ErrorText
        {
            get => errorText;
            set => SetProperty(ref errorText, value);
        }

        bool isRequired;
        public bool IsRequired
        {
            get => isRequired;
            set => SetProperty(ref isRequired, value);
        }

        bool isHidden;
        public bool IsHidden
        {
            get => isHidden;
            set
            {
                // IsVisible is derived from IsHidden, so its change must be raised here; otherwise
                // a binding to IsVisible would keep its old value.
                if (SetProperty(ref isHidden, value))
                    RaisePropertyChanged(nameof(IsVisible));
            }
        }

        [JsonIgnore]
        public bool IsVisible => !IsHidden;

        bool isEnabled = true;
        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }

        public bool IsLight { get; set; }

        /// <summary>
        /// Never null, because the setter turns null into an empty list, so Validate can enumerate
        /// it without a check.
        /// </summary>
        List<ValidationAttribute> validators = new List<ValidationAttribute>();
        [JsonIgnore]
        public List<ValidationAttribute> Validators
        {
            get => validators;
            set => validators = value ?? new List<ValidationAttribute>();
        }

        public abstract object GetValue();

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // With no member name in the context, Name is used. DisplayName falls back to that
            // member name when Label is null, and the attributes use DisplayName in their
            // messages.
            var memberName = validationContext.MemberName ?? Name;
            var context = new ValidationContext(this) { MemberName = memberName, DisplayName = Label ?? memberName };
            // IsRequired is not read here; a null or blank value returns no results whatever the
            // flags are.
            var value = GetValue();
            // An empty optional field is not checked by its format rules.
            if (value == null || value is string s && string.IsNullOrWhiteSpace(s))
                return Enumerable.Empty<ValidationResult>();

            // Each failing attribute becomes one result tagged with memberName; for example, two
            // failing attributes on "Zip" give two results tagged "Zip". ToList runs the
            // validators once, so later enumeration does not rerun them.
            return Validators.Select(v => v.GetValidationResult(value, context))
                             .Where(r => r != ValidationResult.Success)
                             .Select(r => new ValidationResult(r.ErrorMessage, new[] { memberName }))
                             .ToList();
        }

        /// <summary>
        /// A null value gives a null string.
        /// </summary>
        public override string ToString() => GetValue()?.ToString();
    }

    public class EnrollmentField<T> : EnrollmentField
    {
        public EnrollmentField()
        {
        }

        /// <summary>
        /// The value goes into the backing field directly, so OnValueChanged is not invoked during
        /// construction.
        /// </summary>
        public EnrollmentField(string name, string label, bool isHidden = false, bool isRequired = false, ValidationAttribute[] validations = null, Action<EnrollmentField<T>> action = null, T value = default)
        {
            Name = name;
            Label = label;
            IsHidden = isHidden;
            IsRequired = isRequired;
            if (validations != null)
                Validators.AddRange(validations);
            this.value = value;
            OnValueChanged = action;
        }

        /// <summary>
        /// A single attribute is wrapped in an array; a null attribute means no validators.
        /// </summary>
        public EnrollmentField(string name, string label, ValidationAttribute validations, bool isHidden = false, bool isRequired = false)
            : this(name, label, isHidden, isRequired, validations == null ? null : new[] { validations })
        {
        }

        [JsonIgnore]
        public Action<EnrollmentField<T>> OnValueChanged { get; set; }

        T value;
        public T Value
        {
            get => value;
            set
            {
                // SetProperty returns false for an equal value, so the callback runs only on a
                // real change; setting "12345" twice invokes it once.
                if (SetProperty(ref this.value, value))
                    OnValueChanged?.Invoke(this);
            }
        }

        public override object GetValue() => Value;
    }
}
