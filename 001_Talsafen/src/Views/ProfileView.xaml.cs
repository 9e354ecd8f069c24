/*
 * Adds profile entries when a CustomFieldEvent is published. The constructor resolves the event
 * aggregator from the Prism container and subscribes CreateCustomFields, and the finalizer
 * unsubscribes it. Each publish adds one bound entry above the submit button for every visible
 * custom enrollment field, then makes the email entry submit the form.
 */
using Talsafen.Events;
using Talsafen.ViewModels;

using System.Linq;

using Xamarin.Forms;

using Prism;
using Prism.Common;
using Prism.Ioc;
using Prism.Events;
using Talsafen.Controls;

namespace Talsafen.Views
{
    /// <summary>
    /// Displays the personal profile.
    /// </summary>
    public partial class ProfileView : ContentView
    {
        private IEventAggregator _eventAggregator = null;
        /// <summary>
        /// Kept so the finalizer unsubscribes the same handler from the same event instance.
        /// </summary>
        private CustomFieldEvent _event = null;

        public ProfileView()
        {
            InitializeComponent();
            // Subscribe to the CustomFieldEvent
            _eventAggregator = PrismApplicationBase.Current.Container.Resolve<IEventAggregator>();
            _event = _eventAggregator.GetEvent<CustomFieldEvent>();
            _event.Subscribe(CreateCustomFields);
        }

        ~ProfileView()
        {
            _event.Unsubscribe(CreateCustomFields);
        }

        private void CreateCustomFields(UserInfoViewModel vm)
        {
            var visibleEnrollmentFields = vm.CustomEnrollmentFields.Where( ef => ef.IsVisible);
            // Example: for fields [hidden, visible, visible], i=0 maps to index 1 and i=1 maps to
            // index 2.
            for(int i = 0; i < visibleEnrollmentFields.Count(); i++)
            {
                var floatingEntry = new FloatingPlaceholderEntry();
                // Binds by the i-th visible field's index in the full CustomEnrollmentFields list,
                // so hidden fields before it are passed over.
                var index = vm.CustomEnrollmentFields.IndexOf(visibleEnrollmentFields.ElementAt(i));
                floatingEntry.SetBinding(FloatingPlaceholderEntry.TextProperty, $"{nameof(vm.CustomEnrollmentFields)} [{index}].Value");
                floatingEntry.SetBinding(FloatingPlaceholderEntry.PlaceholderProperty, $"{nameof(vm.CustomEnrollmentFields)} [{index}].Label");
                floatingEntry.SetBinding(FloatingPlaceholderEntry.IsVisibleProperty, $"{nameof(vm.CustomEnrollmentFields)} [{index}].IsVisible");
                floatingEntry.SetBinding(FloatingPlaceholderEntry.EnrollmentFieldProperty, $"{nameof(vm.CustomEnrollmentFields)} [{index}]");
                // The submit button's container shifts down after each insert, so the entries keep
                // field order above it. Example: with the container at 3, the first entry goes to
                // 3 and the next to 4.
                StackLayout.Children.Insert(StackLayout.Children.IndexOf((View)SubmitButton.Parent), floatingEntry);
            }

            // the email address entry submits the form
            UserInfoFields.EmailAddressEntry.ReturnType = ReturnType.Done;
            // The Done key on the email keyboard runs SubmitCommand from the binding context.
            UserInfoFields.EmailAddressEntry.SetBinding(FloatingPlaceholderEntry.ReturnCommandProperty, "SubmitCommand");
        }
    }
}
