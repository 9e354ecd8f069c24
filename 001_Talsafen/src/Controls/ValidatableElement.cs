/*
 * Wraps one input control in validation. A subclass passes its input to SetInput. From then on,
 * losing focus, value changes and the binding context's ErrorsChanged events all end in ErrorText
 * being set, and ErrorText drives the error label's visibility and the input's border colour.
 * Validate prefers the bound EnrollmentField and routes it through the nearest ViewModelBase up
 * the parent chain. Only when no such view model exists does it fall back to data-annotation
 * checks on the field itself. The _validated flag, shared by Validate and OnErrorTextChanged,
 * makes later edits revalidate once the field has been checked or has shown an error.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Talsafen.Extensions;
using Talsafen.Models;
using Talsafen.Validation;
using Talsafen.ViewModels;
using Xamarin.Forms;

namespace Talsafen.Controls
{
    /// <summary>
    /// A field that validates what the user enters: the bound EnrollmentField, or else the view
    /// model property named by ValidationPropertyName. It validates on every change when
    /// InstantValidation is set or once it has been validated (focus left or an error shown), and
    /// shows ErrorText under the input with the border in ErrorColor. An error that the binding
    /// context reports for ValidationPropertyName (ErrorsChanged) shows too.
    /// </summary>
    public class ValidatableElement : ContentView, IFocusable
    {
        /// <summary>
        /// These are the same BindableProperty objects as BorderedElement's, so one property
        /// identifier serves both types.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BorderedElement.BorderColorProperty;
        public static readonly BindableProperty ErrorColorProperty = BorderedElement.ErrorColorProperty;
        public static readonly BindableProperty InstantValidationProperty = BindableProperty.Create(nameof(InstantValidation), typeof(bool), typeof(ValidatableElement), false);
        public static readonly BindableProperty EnrollmentFieldProperty = BindableProperty.Create(nameof(EnrollmentField), typeof(EnrollmentField), typeof(ValidatableElement));
        public static readonly BindableProperty ValidationPropertyNameProperty = BindableProperty.Create(nameof(ValidationPropertyName), typeof(string), typeof(ValidatableElement));
        /// <summary>
        /// TwoWay, so a view model bound to ErrorText receives what Validate writes and can push
        /// its own errors. Every change, from either side, passes through OnErrorTextChanged.
        /// </summary>
        public static readonly BindableProperty ErrorTextProperty = BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(ValidatableElement), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((ValidatableElement)b).OnErrorTextChanged());

        /// <summary>
        /// Stays hidden until OnErrorTextChanged sees a non-empty ErrorText.
        /// </summary>
        protected readonly Label ErrorLabel = new Label { FontSize = 12, IsVisible = false };
        protected VisualElement Input;
        /// <summary>
        /// Set by Validate or by any non-empty ErrorText and never cleared here, so once it is true
        /// every later OnValueChanged revalidates.
        /// </summary>
        bool _validated;
        /// <summary>
        /// The context currently subscribed to, kept so its handler can be detached when the
        /// binding context changes.
        /// </summary>
        INotifyDataErrorInfo _errorSource;

        public ValidatableElement()
        {
            // These bindings use this element as their source, so the label follows ErrorText and
            // ErrorColor whatever the binding context is.
            Bind(ErrorLabel, Label.TextProperty, nameof(ErrorText));
            Bind(ErrorLabel, Label.TextColorProperty, nameof(ErrorColor));
        }

        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public Color ErrorColor { get => (Color)GetValue(ErrorColorProperty); set => SetValue(ErrorColorProperty, value); }
        public bool InstantValidation { get => (bool)GetValue(InstantValidationProperty); set => SetValue(InstantValidationProperty, value); }
        public EnrollmentField EnrollmentField { get => (EnrollmentField)GetValue(EnrollmentFieldProperty); set => SetValue(EnrollmentFieldProperty, value); }
        public string ValidationPropertyName { get => (string)GetValue(ValidationPropertyNameProperty); set => SetValue(ValidationPropertyNameProperty, value); }
        public string ErrorText { get => (string)GetValue(ErrorTextProperty); set => SetValue(ErrorTextProperty, value); }

        public View NextFocus { get; set; }
        public bool HasFocus => Input?.IsFocused ?? false;
        public bool SetFocus() => Input?.Focus() ?? false;
        /// <summary>
        /// An IFocusable next field gets SetFocus so focus reaches its inner input, and a plain
        /// view is focused directly. With no NextFocus this returns false.
        /// </summary>
        public bool TransferFocus() => NextFocus is IFocusable next ? next.SetFocus() : NextFocus?.Focus() ?? false;

        protected void Bind(BindableObject target, BindableProperty property, string path, BindingMode mode = BindingMode.OneWay)
        {
            target.SetBinding(property, new Binding(path, mode, source: this));
        }

        /// <summary>
        /// Subclasses call this once their input is made, so leaving it validates the field.
        /// </summary>
        protected void SetInput(VisualElement input)
        {
            Input = input;
            // Leaving the input validates even when InstantValidation is off, and this also sets
            // _validated.
            input.Unfocused += (s, e) => Validate();
            // Colours the new input at once, since ErrorText or the colours may have been set
            // before it existed.
            UpdateBorder();
        }

        /// <summary>
        /// Called after the value changed; the bindings have already written it to its source.
        /// </summary>
        protected virtual void OnValueChanged()
        {
            // For example, with InstantValidation false, typing into a fresh field does nothing
            // until its first focus loss; after that, every change validates.
            if (InstantValidation || _validated)
                Validate();
        }

        public void Validate()
        {
            _validated = true;
            var field = EnrollmentField;
            var vm = FindViewModel();
            // A bound EnrollmentField wins; ValidationPropertyName is used only when none is
            // bound.
            if (field != null)
            {
                if (vm != null)
                    vm.ValidateEnrollmentField(field);
                else
                {
                    // MemberName is derived from the field's Name through FirstLetterToUpper.
                    var context = new ValidationContext(field) { MemberName = field.Name.FirstLetterToUpper() };
                    var results = new List<ValidationResult>();
                    // The required check adds its result first, so when it and the field's own
                    // attributes both fail, the required message is the one shown.
                    Validator.TryValidateValue(field, context, results, new[] { new RequiredFieldAttribute { ErrorMessage = "Required field" } });
                    Validator.TryValidateObject(field, context, results);
                    // With no results this is null, which clears the error.
                    field.ErrorText = results.FirstOrDefault()?.ErrorMessage;
                }
                // Copied from the field in both branches, so the view model's
                // ValidateEnrollmentField must leave its result in field.ErrorText.
                ErrorText = field.ErrorText;
            }
            else if (!string.IsNullOrEmpty(ValidationPropertyName) && vm != null)
            {
                // Read by reflection; a name matching no public property validates null.
                var value = vm.GetType().GetProperty(ValidationPropertyName)?.GetValue(vm);
                vm.ValidateProperty(value, ValidationPropertyName);
                ErrorText = vm.GetErrors(ValidationPropertyName).Cast<string>().FirstOrDefault();
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The previous context is unsubscribed first, so an old view model no longer writes
            // into this field.
            if (_errorSource != null)
                _errorSource.ErrorsChanged -= OnErrorsChanged;
            _errorSource = BindingContext as INotifyDataErrorInfo;
            if (_errorSource != null)
                _errorSource.ErrorsChanged += OnErrorsChanged;
        }

        // A validation that the view model runs on demand (e.g. before a request) shows on its field.
        void OnErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            // Errors for other properties are ignored; an empty error list sets ErrorText to null.
            if (!string.IsNullOrEmpty(ValidationPropertyName) && e.PropertyName == ValidationPropertyName)
                ErrorText = _errorSource.GetErrors(ValidationPropertyName)?.Cast<string>().FirstOrDefault();
        }

        ViewModelBase FindViewModel()
        {
            // The walk starts at this element's own context, then climbs through the parents until
            // a ViewModelBase is found.
            for (Element e = this; e != null; e = e.Parent)
                if (e.BindingContext is ViewModelBase vm)
                    return vm;
            return null;
        }

        void OnErrorTextChanged()
        {
            var hasError = !string.IsNullOrEmpty(ErrorText);
            // An error set by the view model (e.g. on submit) makes later edits revalidate.
            _validated |= hasError;
            ErrorLabel.IsVisible = hasError;
            UpdateBorder();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Either colour changing re-applies the border, because UpdateBorder reads both
            // colours at call time.
            if (propertyName == nameof(BorderColor) || propertyName == nameof(ErrorColor))
                UpdateBorder();
        }

        void UpdateBorder()
        {
            // Only inputs that implement IBorderedElement get recoloured; other inputs show just
            // the label.
            if (Input is IBorderedElement bordered)
                bordered.BorderColor = string.IsNullOrEmpty(ErrorText) ? BorderColor : ErrorColor;
        }
    }
}
