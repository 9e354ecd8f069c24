using Xamarin.Forms;
using Talsafen.Controls;
using Rg.Plugins.Popup.Pages;

namespace Talsafen.Views
{
    public partial class LightInfoPopupPage : PopupPage
    {


        /// <summary>
        /// Builds one input field for a form-field model; the model becomes the binding context
        /// when the view is used as a data template.
        /// </summary>
        private object LoadUpperCaseDataTemplate( )
        {
            FloatingPlaceholderEntry view = new FloatingPlaceholderEntry()
            {
                StyleId = "ZipEntry",
            };
            view.SetBinding( FloatingPlaceholderEntry.TextProperty, new Binding
            {
                Path = "Value"
            });
            view.SetBinding( FloatingPlaceholderElement.PlaceholderProperty, new Binding {
                Path = "Label"
            } );
            view.SetBinding( VisualElement.IsVisibleProperty, new Binding
            {
                Path = "IsVisible"
            } );
            // Path "." binds the whole binding context, so the control receives the form-field
            // model itself, not one of its properties.
            view.SetBinding(ValidatableElement.EnrollmentFieldProperty, new Binding
            {
                Path = "."
            });
            view.SetBinding( ValidatableElement.ErrorTextProperty, new Binding {
                Path = "ErrorText"
            }  );
            view.SetBinding( VisualElement.IsEnabledProperty, new Binding
            {
                Path = "IsEnabled"
            } );
            // Allows up to 10 characters with per-character capitalization, unlike the 5-character
            // numeric variant below.
            view.SetValue( FloatingPlaceholderEntry.MaxLengthProperty, 10 );
            view.SetValue( FloatingPlaceholderEntry.KeyboardProperty, Keyboard.Create( KeyboardFlags.CapitalizeCharacter ) );
            return view;
        }

        /// <summary>
        /// Same bindings as the upper-case variant; only the length limit and keyboard differ, so
        /// binding changes must be made in both methods.
        /// </summary>
        private object LoadDataTemplate( )
        {
            FloatingPlaceholderEntry view = new FloatingPlaceholderEntry()
            {
                StyleId = "ZipEntry",
            };
            view.SetBinding( FloatingPlaceholderEntry.TextProperty, new Binding
            {
                Path = "Value"
            });
            view.SetBinding( FloatingPlaceholderElement.PlaceholderProperty, new Binding {
                Path = "Label"
            } );
            view.SetBinding( VisualElement.IsVisibleProperty, new Binding
            {
                Path = "IsVisible"
            } );
            view.SetBinding(ValidatableElement.EnrollmentFieldProperty, new Binding
            {
                Path = "."
            });
            view.SetBinding( ValidatableElement.ErrorTextProperty, new Binding {
                Path = "ErrorText"
            }  );
            view.SetBinding( VisualElement.IsEnabledProperty, new Binding
            {
                Path = "IsEnabled"
            } );
            view.SetValue( FloatingPlaceholderEntry.MaxLengthProperty, 5 );
            // The converter maps "Numeric" to the numeric keyboard; the "as" cast yields null if
            // the conversion returns something other than a Keyboard.
            view.SetValue( FloatingPlaceholderEntry.KeyboardProperty, new KeyboardTypeConverter().ConvertFromInvariantString( "Numeric" ) as Keyboard );
            return view;
        }
    }
}
