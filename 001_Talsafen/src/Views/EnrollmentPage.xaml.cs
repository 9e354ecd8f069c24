/*
 * Code-behind for an enrollment page that adds a bound entry for each custom enrollment field when
 * a CustomFieldEvent delivers the view model, and scrolls to the first entry showing an error when
 * a "ScrollToError" message is sent. Both handlers are attached in OnAppearing and detached in
 * OnDisappearing, so they only act while the page is shown.
 */
using Talsafen.Controls;
using Talsafen.Effects;
using Talsafen.Events;
using Talsafen.ViewModels;
using Prism.Events;
using System;
using Xamarin.Forms;

namespace Talsafen.Views
{
    public partial class EnrollmentPage : ContentPage
    {
        IEventAggregator _eventAggregator;
        CustomFieldEvent _event;

        public EnrollmentPage(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;

            InitializeComponent();

            _event = _eventAggregator.GetEvent<CustomFieldEvent>();
		}

		private void CreateCustomFields(UserInfoViewModel vm)
		{
			int count = 0;

			foreach(var custom in vm.CustomEnrollmentFields)
			{
				var cfield = new FloatingPlaceholderEntry();
				// Paths index the collection by position and resolve against the page's
				// BindingContext; for example, the third field binds "CustomEnrollmentFields
				// [2].Value".
				cfield.SetBinding(FloatingPlaceholderEntry.TextProperty, $"{nameof(UserInfoViewModel.CustomEnrollmentFields)} [{count}].Value");
				cfield.SetBinding(FloatingPlaceholderEntry.PlaceholderProperty, $"{nameof(UserInfoViewModel.CustomEnrollmentFields)} [{count}].Label");
				cfield.SetBinding(FloatingPlaceholderEntry.IsVisibleProperty, $"{nameof(UserInfoViewModel.CustomEnrollmentFields)} [{count}].IsVisible");
				cfield.SetBinding(FloatingPlaceholderEntry.EnrollmentFieldProperty, $"{nameof(UserInfoViewModel.CustomEnrollmentFields)} [{count}]");
				cfield.SetBinding(FloatingPlaceholderEntry.ErrorTextProperty, $"{nameof(UserInfoViewModel.CustomEnrollmentFields)} [{count}].ErrorText");

				// Inserting at the error label's current index puts each new entry just before
				// that label, so the fields keep their collection order above it.
				StackLayout.Children.Insert(StackLayout.Children.IndexOf(EnrollmentErrorLabel), cfield);

				count++;
			}
		}

		protected void ScrollToError(object sender)
		{
			var entry = GetFirstError(StackLayout);

			if (entry != null)
			{
				scrollView.ScrollToAsync(entry, ScrollToPosition.MakeVisible, true);
			}
		}

		/// <summary>
		/// Depth-first search: nested layouts are searched in place, so the first
		/// ValidatableElement in visual order with non-blank ErrorText wins; null if none.
		/// </summary>
		private Element GetFirstError(Layout layout)
		{
			foreach(var child in layout.Children)
			{
				if (child is ValidatableElement ve)
				{
					if (string.IsNullOrWhiteSpace(ve.ErrorText))
					{
						continue;
					}

					return ve;
				}
				else if (child is Layout lchild)
				{
					var le = GetFirstError(lchild);

					if (le != null)
					{
						return le;
					}
				}
			}

			return null;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Made here, as OnDisappearing drops them, so they hold again when the page reappears.
			_event.Subscribe(CreateCustomFields);

			MessagingCenter.Subscribe<object>(this, "ScrollToError", (sender) => ScrollToError(sender));

			UserInfoFields.EmailAddressEntry.ReturnType = ReturnType.Done;

			UserInfoFields.EmailAddressEntry.SetBinding(FloatingPlaceholderEntry.ReturnCommandProperty, nameof(UserInfoViewModel.SubmitCommand));
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			_event.Unsubscribe(CreateCustomFields);

			MessagingCenter.Unsubscribe<object>(this, "ScrollToError");
		}
	}
}
