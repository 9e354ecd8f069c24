/*
 * Holds the member fields, opt-ins and configurable extra fields that the sign-up and profile
 * screens share, and turns them into a name/value list for enrollment. The constructor builds the
 * standard fields through the overridable InitializeFields. When the page first becomes active or
 * appears, the extra fields are fetched from the user service once, minus any whose name matches a
 * standard field. Subclasses then get the OnCustomFieldsLoaded hook and a CustomFieldEvent is
 * published. Submit, ValidateAllFields and GatherEnrollmentParameters are the points subclasses
 * override to add their own fields and sending.
 */
using Acr.UserDialogs;
using KickbackValidations;
using Talsafen.Api;
using Talsafen.Events;
using Talsafen.Extensions;
using Talsafen.Helpers;
using Talsafen.Models;
using Talsafen.Resx;
using Talsafen.Services;
using Talsafen.Validation;
using Plugin.Geofence;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;

namespace Talsafen.ViewModels
{
    /// <summary>
    /// The member fields and opt-ins shared by the sign-up and profile screens.
    /// </summary>
    public class UserInfoViewModel : ViewModelBase
    {
        protected readonly IPlatformService _platformService;
        protected readonly IEventAggregator _eventAggregator;
        protected readonly IKickbackApi _api;
        protected readonly IGeofencingService _geofencingService;
        protected readonly ILocationService _locationService;

        public IUserService UserService { get; }
        public IUserDialogs UserDialogs { get; }
        public IPreferences Preferences { get; }

        /// <summary>
        /// Set on the first load attempt and never reset, so the extra fields are fetched at most
        /// once per instance.
        /// </summary>
        bool _customFieldsLoaded;

        public UserInfoViewModel(IPlatformService platformService, INavigationService navigationService, IPageDialogService pageDialogService, IDeviceService deviceService, IUserService userService, IEventAggregator eventAggregator, IUserDialogs userDialogs, IAnalyticsService analyticsService, IKickbackApi api, IDialogService dialogService, IPreferences preferences, IPermissions permissions, IGeofence geofence, IGeofencingService geofencingService, IBackgroundLocationManager backgroundLocationManager, ILocationService locationService)
            : base(navigationService, pageDialogService, deviceService, analyticsService)
        {
            _platformService = platformService;
            _eventAggregator = eventAggregator;
            _api = api;
            _geofencingService = geofencingService;
            _locationService = locationService;
            UserService = userService;
            UserDialogs = userDialogs;
            Preferences = preferences;

            // Submit is virtual and does nothing here, so the command acts only in a subclass that
            // overrides it.
            SubmitCommand = new DelegateCommand(async () => await Submit());
            // This is a virtual call from the constructor. An override runs before the subclass's
            // own constructor body, so it cannot rely on fields that body sets.
            InitializeFields();
        }

        public DelegateCommand SubmitCommand { get; }

        /// <summary>
        /// The empty first entry stands for no prefix.
        /// </summary>
        public List<string> Prefixes { get; } = new List<string> { "", "Mr", "Mrs", "Ms", "Miss" };

        /// <summary>
        /// Provinces follow the states only when the AllowCanada setting is on. The list is built
        /// once, when the instance is created.
        /// </summary>
        public List<StateAbbreviation> States { get; } = StateList.States.Concat(Settings.AllowCanada.ToBoolean() ? StateList.Provinces : Enumerable.Empty<StateAbbreviation>()).ToList();

        public DateTime MaximumDate
        {
            // The thirteenth-birthday limit is rounded to the end of a year. With today in year N,
            // the latest selectable date is 31 December of N-13, so someone born on that day is
            // still 12 for almost all of year N.
            get => new DateTime(DateTime.Today.Year - 13, 12, 31);
        }

        EnrollmentField<string> _prefix, _firstName, _lastName, _email, _mobile, _address1, _city, _zip;
        EnrollmentField<StateAbbreviation> _state;
        EnrollmentField<DateTime?> _birthDate;

        public EnrollmentField<string> Prefix { get => _prefix; set => SetProperty(ref _prefix, value); }
        public EnrollmentField<string> FirstName { get => _firstName; set => SetProperty(ref _firstName, value); }
        public EnrollmentField<string> LastName { get => _lastName; set => SetProperty(ref _lastName, value); }
        public EnrollmentField<string> Email { get => _email; set => SetProperty(ref _email, value); }
        public EnrollmentField<string> Mobile { get => _mobile; set => SetProperty(ref _mobile, value); }
        public EnrollmentField<string> Address1 { get => _address1; set => SetProperty(ref _address1, value); }
        public EnrollmentField<string> City { get => _city; set => SetProperty(ref _city, value); }
        public EnrollmentField<StateAbbreviation> State { get => _state; set => SetProperty(ref _state, value); }
        public EnrollmentField<string> Zip { get => _zip; set => SetProperty(ref _zip, value); }
        public EnrollmentField<DateTime?> BirthDate { get => _birthDate; set => SetProperty(ref _birthDate, value); }

        List<EnrollmentField<string>> _customEnrollmentFields = new List<EnrollmentField<string>>();
        public List<EnrollmentField<string>> CustomEnrollmentFields
        {
            get => _customEnrollmentFields;
            // Null is stored as an empty list, so AllFields and GatherEnrollmentParameters can
            // enumerate it without a check.
            set => SetProperty(ref _customEnrollmentFields, value ?? new List<EnrollmentField<string>>());
        }

        bool _emailOptIn, _mobileOptIn, _alcoholOptIn, _tobaccoOptIn, _notifyNearbyOffers;
        public bool EmailOptIn { get => _emailOptIn; set => SetProperty(ref _emailOptIn, value); }
        public bool MobileOptIn { get => _mobileOptIn; set => SetProperty(ref _mobileOptIn, value); }
        public bool AlcoholOptIn { get => _alcoholOptIn; set => SetProperty(ref _alcoholOptIn, value); }
        public bool TobaccoOptIn { get => _tobaccoOptIn; set => SetProperty(ref _tobaccoOptIn, value); }

        public bool ShowAlcoholOptIn => Settings.EnableAlcoholOptIn.ToBoolean();
        public bool ShowTobaccoOptIn => Settings.EnableTobaccoOptIn.ToBoolean();

        public string NotifyNearbyOffersText => Strings.PersonalInfoNotifyNearbyOffersOptIn;

        public bool NotifyNearbyOffers
        {
            get => _notifyNearbyOffers;
            set
            {
                // ActivateNotifyCommand depends on this option, so the view is told to read it
                // again.
                if (SetProperty(ref _notifyNearbyOffers, value))
                    RaisePropertyChanged(nameof(ActivateNotifyCommand));
            }
        }

        /// <summary>
        /// Only there (and so the "Activate" link only shows) while the option is on but the
        /// nearby-offer geofences are not running.
        /// </summary>
        public DelegateCommand ActivateNotifyCommand =>
            NotifyNearbyOffers && !(_geofencingService?.BackgroundLocationIsStarted ?? false)
                ? new DelegateCommand(async () =>
                {
                    // After the geofences are switched on, the property is raised so the view
                    // rereads it. If background location is now started, the view reads null and
                    // the link hides.
                    await _geofencingService.ToggleGeoFences(true, null);
                    RaisePropertyChanged(nameof(ActivateNotifyCommand));
                })
                : null;

        public virtual Task Submit() => Task.CompletedTask;

        public virtual void InitializeFields()
        {
            Prefix = new EnrollmentField<string>(nameof(Prefix), "Prefix");
            FirstName = new EnrollmentField<string>(nameof(FirstName), Strings.PersonalInfoFirstNameLabel, isRequired: true, validations: new SpecialCharacterValidator());
            LastName = new EnrollmentField<string>(nameof(LastName), Strings.PersonalInfoLastNameLabel, isRequired: true, validations: new SpecialCharacterValidator());
            Email = new EnrollmentField<string>(nameof(Email), "Email", isRequired: true, validations: new EmailValidator());
            // Unlike the other fields, this one is named with a lowercase literal, matching the
            // mobile key used in GatherEnrollmentParameters. Field names also decide which
            // configured extra fields are dropped as duplicates.
            Mobile = new EnrollmentField<string>("mobile", Strings.PersonalInfoMobileLabel, validations: new PhoneValidatorAttribute());
            Address1 = new EnrollmentField<string>(nameof(Address1), "Address");
            City = new EnrollmentField<string>(nameof(City), "City");
            State = new EnrollmentField<StateAbbreviation>(nameof(State), "State");
            // The validator gets the same AllowCanada setting that decides whether provinces are
            // listed.
            Zip = new EnrollmentField<string>(nameof(Zip), "Zip Code", validations: new ZipCodeValidator("Zip Code", Settings.AllowCanada.ToBoolean()));
            BirthDate = new EnrollmentField<DateTime?>(nameof(BirthDate), "Birth Date");
        }

        /// <summary>
        /// Standard fields come first, then the extra ones. Validation walks this sequence, and the
        /// extra-field load uses its names to drop duplicates.
        /// </summary>
        protected IEnumerable<EnrollmentField> AllFields =>
            new EnrollmentField[] { Prefix, FirstName, LastName, Email, Mobile, Address1, City, State, Zip, BirthDate }.Concat(CustomEnrollmentFields);

        public virtual void ValidateAllFields()
        {
            foreach (var field in AllFields)
                ValidateEnrollmentField(field);
        }

        /// <summary>
        /// The shared fields; the sign-up and profile screens add the rest (PIN, LastName, card...).
        /// </summary>
        internal virtual List<NameValue> GatherEnrollmentParameters()
        {
            // Prefix, LastName, Address1 and BirthDate are not sent from here. Booleans go as True
            // or False through bool.ToString, and a missing state gives a null value.
            var parameters = new List<NameValue>
            {
                new NameValue("FirstName", FirstName.Value),
                new NameValue("Email", Email.Value),
                new NameValue("mobile", Mobile.Value),
                new NameValue("City", City.Value),
                new NameValue("State", State.Value?.Abbreviation),
                new NameValue("Zip", Zip.Value),
                new NameValue("email_opt_in", EmailOptIn.ToString()),
                new NameValue("mobile_opt_in", MobileOptIn.ToString())
            };
            // The alcohol and tobacco choices are sent only when their options are enabled in
            // settings, whatever the flags hold.
            if (ShowAlcoholOptIn)
                parameters.Add(new NameValue("alcohol_offers", AlcoholOptIn.ToString()));
            if (ShowTobaccoOptIn)
                parameters.Add(new NameValue("tobacco_offers", TobaccoOptIn.ToString()));
            // Hidden extra fields are left out; visible ones go under their configured names.
            parameters.AddRange(CustomEnrollmentFields.Where(f => !f.IsHidden).Select(f => new NameValue(f.Name, f.Value)));
            return parameters;
        }

        protected virtual void OnCustomFieldsLoaded()
        {
        }

        /// <summary>
        /// Loads the configured extra fields once and lets the page add their entries.
        /// </summary>
        async Task LoadCustomEnrollmentFields()
        {
            if (_customFieldsLoaded)
                return;
            // Set before the await, so a second call from OnIsActive or OnAppearing while the
            // fetch runs returns at once. A failed fetch is not retried.
            _customFieldsLoaded = true;

            // The config also names standard fields for the light popup; this screen has its own.
            var own = AllFields.Select(f => f.Name).ToList();
            // Matching ignores case, so a configured field named email is dropped because the
            // Email field exists.
            var fields = (await UserService.GetCustomEnrollmentFields()).Where(f => !own.Contains(f.Name, StringComparer.OrdinalIgnoreCase));
            CustomEnrollmentFields = fields.Select(f => new EnrollmentField<string>(f.Name, f.Label, f.IsHidden, f.IsRequired, f.Validators.ToArray(), null, f.Value) { IsLight = f.IsLight }).ToList();
            // The subclass hook runs before the event is published, and the view model itself is
            // the event payload.
            OnCustomFieldsLoaded();
            _eventAggregator.GetEvent<CustomFieldEvent>().Publish(this);
        }

        internal override void OnIsActive()
        {
            base.OnIsActive();
            _ = LoadCustomEnrollmentFields();
            // Raised on every activation, so the Activate link reflects the current
            // background-location state.
            RaisePropertyChanged(nameof(ActivateNotifyCommand));
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            _ = LoadCustomEnrollmentFields();
        }
    }
}
