/*
 * A Prism view model base that tracks page title fields, mirrored busy flags, the active page and
 * a per-property store of validation messages. Prism calls the lifecycle and navigation hooks,
 * which do nothing here and are meant to be overridden. Validation runs DataAnnotations and writes
 * the messages into the errors dictionary. Every change to that dictionary raises ErrorsChanged,
 * and the handler wired in the constructor then raises property changes for HasErrors and Errors
 * so bindings refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Talsafen.Extensions;
using Talsafen.Models;
using Talsafen.Services;
using Talsafen.Validation;
using Prism;
using Prism.AppModel;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;

namespace Talsafen.ViewModels
{
    public class ViewModelBase : BindableBase, IApplicationLifecycleAware, IActiveAware, INavigationAware, INavigatedAware, IDestructible, IConfirmNavigation, IConfirmNavigationAsync, IPageLifecycleAware, INotifyDataErrorInfo
    {
        protected IPageDialogService PageDialogService { get; }
        protected IDeviceService DeviceService { get; }

        public INavigationService NavigationService { get; }

        /// <summary>
        /// Backing field for AnalyticsService; the setter raises a change only when the new service
        /// differs by Equals.
        /// </summary>
        IAnalyticsService analyticsService;
        protected IAnalyticsService AnalyticsService
        {
            get => analyticsService;
            set
            {
                if (Equals(analyticsService, value))
                    return;

                analyticsService = value;
                OnPropertyChanged(nameof(AnalyticsService));
            }
        }

        /// <summary>
        /// Maps a property name to its messages. A key whose list is empty still counts as no error
        /// in HasErrors.
        /// </summary>
        Dictionary<string, List<string>> errors = new Dictionary<string, List<string>>();

        public ViewModelBase(INavigationService navigationService,
                             IPageDialogService pageDialogService,
                             IDeviceService deviceService,
                             IAnalyticsService analyticsService)
        {
            PageDialogService = pageDialogService;
            DeviceService = deviceService;
			NavigationService = navigationService;
			AnalyticsService = analyticsService;

            // Subscribing here means every AddError, RemoveErrors and HandleValidationResults
            // update also refreshes the HasErrors and Errors bindings.
            ErrorsChanged += ValidationErrorsChanged;
        }

        /// <summary>
        /// Shared by all instances. It is set in OnIsActive, so it holds whichever view model
        /// became active last and is never cleared here.
        /// </summary>
        static public ViewModelBase ActiveViewModel { get; private set; }

        /// <summary>
        /// Returns true after showing the alert when the device lacks internet access, so a true
        /// result tells the caller to stop; false means it is connected.
        /// </summary>
        protected async Task<bool> WarnIfNoInternet()
        {
            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
                return false;
            await PageDialogService.DisplayAlertAsync(Resx.Strings.GlobalErrorTitle, Resx.Strings.NetworkErrorMessage, Resx.Strings.GlobalOkButton);
            return true;
        }

        string title;
        public string Title
        {
            get => title;
            set
            {
                // The ordinal comparison raises a change only when the text really differs,
                // including a change between null and a value. The same guard is used for
                // Subtitle, Icon, Header and Footer.
                if (string.Equals(title, value, StringComparison.Ordinal))
                    return;

                title = value;
                OnPropertyChanged ();
            }
        }

        string subtitle;
        public string Subtitle
        {
            get => subtitle;
            set
            {
                if (string.Equals(subtitle, value, StringComparison.Ordinal))
                    return;

                subtitle = value;
                OnPropertyChanged();
            }
        }

        string icon;
        public string Icon
        {
            get => icon;
            set
            {
                if (string.Equals(icon, value, StringComparison.Ordinal))
                    return;

                icon = value;
                OnPropertyChanged();
            }
        }

        string header;
        public string Header
        {
            get => header;
            set
            {
                if (string.Equals(header, value, StringComparison.Ordinal))
                    return;

                header = value;
                OnPropertyChanged();
            }
        }

        string footer;
        public string Footer
        {
            get => footer;
            set
            {
                if (string.Equals(footer, value, StringComparison.Ordinal))
                    return;

                footer = value;
                OnPropertyChanged();
            }
        }

        bool isBusy;
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (isBusy == value)
                    return;

                // The callback keeps IsNotBusy as the inverse. Setting IsBusy to true sets
                // IsNotBusy to false, and that callback sets IsBusy to true again, which the
                // equality guard above turns into a no-op, so the pair settles after one round.
                SetProperty(ref isBusy, value, OnIsBusyChanged);
            }
        }

        bool isNotBusy;
        public bool IsNotBusy
        {
            get => isNotBusy;
            set
            {
                if (isNotBusy == value)
                    return;

                // This mirrors IsBusy in the other direction, and the same guards end the loop.
                SetProperty(ref isNotBusy, value, OnIsNotBusyChanged);
            }
        }

        bool canLoadMore;
        public bool CanLoadMore
        {
            get => canLoadMore;
            set
            {
                if (canLoadMore == value)
                    return;

                canLoadMore = value;
                OnPropertyChanged();
            }
        }

        void OnIsBusyChanged() => IsNotBusy = !IsBusy;

        void OnIsNotBusyChanged() => IsBusy = !IsNotBusy;

        bool isActive;
        public bool IsActive
        {
            get => isActive;
            set
            {
                if (isActive == value)
                    return;

                // Prism sets this through IActiveAware. The callback runs only on a real change,
                // so the event and the OnIsActive or OnIsNotActive hook fire once per transition.
                SetProperty(ref isActive, value, OnIsActiveChanged);
            }
        }

        public event EventHandler IsActiveChanged;

        void OnIsActiveChanged()
        {
            // The event fires before the virtual hooks, so listeners see the new IsActive value
            // before subclass code runs.
            IsActiveChanged?.Invoke (this, EventArgs.Empty);

            if (IsActive)
                OnIsActive ();
            else
                OnIsNotActive ();
        }

        /// <summary>
        /// Occurs when page view model becomes visible. This will *not* be called when a modal page is pushed over the page.
        /// </summary>
        internal virtual void OnIsActive()
        {
            // An override that skips the base call leaves ActiveViewModel pointing at the previous
            // page.
            ActiveViewModel = this;
        }

        /// <summary>
        /// Occurs when page view model becomes invisible. This will *not* be called when a modal page is pushed onto the page.
        /// </summary>
        protected virtual void OnIsNotActive()
        {
        }

        #region INavigationAware implementations

        /// <summary>
        /// Called when the page is being navigated to.
        /// </summary>
        /// <param name="parameters">Parameters.</param>
        public virtual void OnNavigatingTo(INavigationParameters parameters)
        { }

        /// <summary>
        /// Called when the page has been navigated to.
        /// </summary>
        /// <param name="parameters">Parameters.</param>
        public virtual void OnNavigatedTo(INavigationParameters parameters)
        { }

        public virtual void OnNavigatedFrom (INavigationParameters parameters)
        { }

        #endregion

        public virtual void Destroy()
        {
        }

        #region IConfirmNavigation implementation

        /// <summary>
        /// Return true if allow navigation, otherwise false.
        /// </summary>
        /// <param name="parameters">Navigation parameters</param>
        /// <returns>Return true if allow navigation, otherwise false.</returns>
        public virtual bool CanNavigate(INavigationParameters parameters)
        {
            return true;
        }

		/// <summary>
		/// This only wraps CanNavigate, so overriding CanNavigate alone decides both the
		/// synchronous and the asynchronous checks.
		/// </summary>
		public virtual Task<bool> CanNavigateAsync(INavigationParameters parameters)
		{
            return Task.FromResult(CanNavigate(parameters));
		}

        #endregion

        #region IApplicationLifecycleAware implementations

        /// <summary>
        /// Called when the application is resumed from the sleeping state.
        /// </summary>
        public virtual void OnResume()
        { }

        /// <summary>
        /// Called when the application is moved to the background.
        /// </summary>
        public virtual void OnSleep()
        { }

        #endregion



        #region IPageLifecycleAware Implementations

        /// <summary>
        /// Called when the associated UI element has its Appearing event invoked.
        /// </summary>
        public virtual void OnAppearing()
        {
        }

        /// <summary>
        /// Called when the associated UI element has its Disappearing event invoked.
        /// </summary>
        public virtual void OnDisappearing()
        {
        }

        #endregion


        /// <summary>
        /// A null or blank name returns every message across all properties. A known name returns a
        /// copy of its list, and an unknown name returns an empty list, so callers never change the
        /// stored lists.
        /// </summary>
        public IEnumerable GetErrors(string propertyName = null)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
                return errors.SelectMany(error => error.Value.ToList()).ToList();

            if (errors.ContainsKey(propertyName))
                return errors[propertyName].ToList();

            return new List<string>();
        }

        #region Validation INotifyDataErrorInfo implementation

        public bool HasErrors => errors?.Any(propErrors => propErrors.Value.Any()) ?? false;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public virtual void ValidateProperty(object value, [CallerMemberName] string propertyName = null)
        {
            // For EnrollmentField<object> properties, a value of any other type is swapped for the
            // property's current value read by reflection, so the field object itself is
            // validated.
            if (GetType()?.GetProperty(propertyName)?.PropertyType == typeof(EnrollmentField<object>))
            {
                if (value?.GetType() != typeof(EnrollmentField<object>))
                    value = GetType()?.GetProperty(propertyName)?.GetValue(this);
            }

			var validationResults = new List<ValidationResult>();

			// The property's attributes on this view model are checked against value. propertyName
			// comes from CallerMemberName, so a call from a setter uses that property's name.
			var context = new ValidationContext(this) { MemberName = propertyName };
			Validator.TryValidateProperty(value, context, validationResults);

			// Object-level rules of the value are added to the same result list. Because
			// validateAllProperties is left false, only the value's required checks and its own
			// Validate take part.
			if (value is IValidatableObject)
			{
				context = new ValidationContext(value) { MemberName = propertyName };
				Validator.TryValidateObject(value, context, validationResults);
			}

            // Clearing must come before HandleValidationResults, whose Add throws if the key is
            // still present.
            RemoveErrors(propertyName);
            HandleValidationResults(validationResults, propertyName);
        }

        public virtual void ValidateEnrollmentField(EnrollmentField field)
        {
            // The member name is the field name with its first letter raised, for example "email"
            // becomes "Email". The same key is used in RemoveErrors below.
            var validationContext = new ValidationContext(field) { MemberName = field.Name.FirstLetterToUpper() };
            var validationResults = new List<ValidationResult>();
            // A required check with the message "Required field" is applied to the field value
            // ahead of the field's own attributes, so when both fail, the required message comes
            // first.
            Validator.TryValidateValue(field, validationContext, validationResults, new RequiredFieldAttribute[] { new RequiredFieldAttribute() { ErrorMessage = "Required field" } });
            Validator.TryValidateObject(field, validationContext, validationResults);
            // ErrorText gets only the first message, or null when validation passed, which clears
            // any earlier text.
            field.ErrorText = validationResults?.FirstOrDefault()?.ErrorMessage;

            RemoveErrors(field.Name.FirstLetterToUpper());
            // With an empty propertyName, results that name no member are not stored in errors and
            // only appear through ErrorText. Results that name members are still stored under
            // those names.
            HandleValidationResults(validationResults, "");
        }

        void ValidationErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(HasErrors));
            RaisePropertyChanged(nameof(Errors));
        }

        /// <summary>
        /// The list is taken out and added back. A duplicate message is not added, yet
        /// ErrorsChanged is still raised.
        /// </summary>
        protected void AddError(string propertyName, string error)
        {
            List<string> errorList = new List<string>();

            if (errors.ContainsKey(propertyName))
            {
                // Let's get our old errors
                errorList = errors[propertyName];

                // Remove the old errors from our master list.
                errors.Remove(propertyName);
            }

            // Add the new error to our list, if it isn't already there.
            if (!errorList.Contains(error))
                errorList.Add(error);

            // Put the errors back in our master list.
            errors.Add(propertyName, errorList);

            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        protected void RemoveErrors(string propertyName)
        {
            // ErrorsChanged is raised only when something was actually removed.
            if(errors.ContainsKey(propertyName))
            {
                errors.Remove(propertyName);
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The general results are stored with Add, which throws on a key that already exists, so
        /// callers must clear propertyName first, as ValidateProperty does. A member name's results
        /// replace what an earlier validation stored under it.
        /// </summary>
        protected virtual void HandleValidationResults(List<ValidationResult> validationResults, string propertyName = "")
        {
            // Each result is flattened once per member name and then grouped by name, so a result
            // naming both "Email" and "Confirm" appears in both groups.
            IEnumerable<IGrouping<string, ValidationResult>> groupedResults = validationResults.SelectMany(results => results.MemberNames, (results, memberNames) => new { memberNames, results }).GroupBy(a => a.memberNames, a => a.results);

            // These are results that name no member. They are stored only when propertyName is not
            // blank; otherwise they are dropped here.
            var generalResults = validationResults.Where(results => results.MemberNames.Any() == false);

            if (generalResults.Any() && !string.IsNullOrWhiteSpace(propertyName))
            {
                errors.Add(propertyName, generalResults.Select(r => r.ErrorMessage).ToList());
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            }

            foreach (var categoryResults in groupedResults)
            {
                // The general results just stored under propertyName stay before its own.
                var kept = categoryResults.Key == propertyName && errors.TryGetValue(propertyName, out var general) ? general : new List<string>();
                // The indexer overwrites a key that was not cleared first. Example with
                // propertyName "Email": a general result "Bad", a result on Email "Too long", and
                // a result on Email and Confirm "Mismatch". Email then holds Bad, Too long,
                // Mismatch, and Confirm holds Mismatch.
                errors[categoryResults.Key] = kept.Concat(categoryResults.Select(r => r.ErrorMessage)).ToList();
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(categoryResults.Key));
            }
        }
        #endregion

        

        /// <summary>
        /// The list is rebuilt on each read from every stored message. Bindings learn of changes
        /// through ValidationErrorsChanged.
        /// </summary>
        public List<string> Errors => GetErrors(string.Empty).Cast<string>().ToList();
    }
}
