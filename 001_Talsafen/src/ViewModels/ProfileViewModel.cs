/*
 * Shows and edits the signed-in member's profile, on top of UserInfoViewModel's fields and
 * validation. Each activation runs LoadUserInfo, which fills the fields from the cached account
 * info, fetched when missing, and from UserService values. Submit validates, sends the gathered
 * parameters to UserService.Update, and acts on the response. On success it stores the card used
 * for nearby-offer alerts and toggles geofences. DeleteAccount asks for confirmation and deletes
 * through the API, then signs the member out and resets the offers service's update times before
 * going home or to landing.
 */
using Acr.UserDialogs;
using Talsafen.Api;
using Talsafen.Extensions;
using Talsafen.Helpers;
using Talsafen.Models;
using Talsafen.Resx;
using Talsafen.Services;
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
using Xamarin.Forms;

namespace Talsafen.ViewModels
{
    /// <summary>
    /// The member's own details: shows them, saves changes, and deletes the account.
    /// </summary>
    public class ProfileViewModel : UserInfoViewModel
    {
        readonly IOffersService _offersService;

        public ProfileViewModel(IPlatformService platformService, IOffersService offersService, INavigationService navigationService, IPageDialogService pageDialogService, IDeviceService deviceService, IUserService userService, IEventAggregator eventAggregator, IUserDialogs userDialogs, IAnalyticsService analyticsService, IKickbackApi api, IDialogService dialogService, IPreferences preferences, IPermissions permissions, IGeofence geofence, IGeofencingService geofencingService, IBackgroundLocationManager backgroundLocationManager, ILocationService locationService) : base(platformService, navigationService, pageDialogService, deviceService, userService, eventAggregator, userDialogs, analyticsService, api, dialogService, preferences, permissions, geofence, geofencingService, backgroundLocationManager, locationService)
        {
            _offersService = offersService;
            Title = Strings.ProfilePageTitle;
            DeleteAccountCommand = new DelegateCommand(async () => await DeleteAccount());
        }

        public DelegateCommand DeleteAccountCommand { get; }

        /// <summary>
        /// Starts true. Submit turns it off for the length of the call and back on in finally.
        /// </summary>
        bool _submitButtonEnabled = true;
        public bool SubmitButtonEnabled
        {
            get => _submitButtonEnabled;
            set => SetProperty(ref _submitButtonEnabled, value);
        }

        /// <summary>
        /// Fills the fields from the member's stored details.
        /// </summary>
        internal async Task LoadUserInfo()
        {
            // Signed out: the fields are left as they are.
            if (!UserService.IsLoggedIn)
                return;
            // Order of sources: the cached info, else a fresh fetch, else an empty dictionary, so
            // the GetString and GetBool calls below always have a source.
            var info = UserService.UserInfo ?? await UserService.GetUserAccountInfo() ?? new Dictionary<string, string>();

            Prefix.Value = info.GetString("Prefix");
            FirstName.Value = UserService.FirstName;
            LastName.Value = UserService.LastName;
            Email.Value = UserService.Email;
            Mobile.Value = UserService.Mobile;
            Address1.Value = UserService.Address;
            City.Value = UserService.City;
            // The state is matched by abbreviation; no match gives null.
            State.Value = States.FirstOrDefault(s => s.Abbreviation == info.GetString("State"));
            Zip.Value = UserService.ZipCode;
            BirthDate.Value = UserService.BirthDate;
            EmailOptIn = info.GetBool("email_opt_in", false);
            MobileOptIn = info.GetBool("mobile_opt_in", false);
            AlcoholOptIn = UserService.AlcoholTobaccoOptIns.HasFlag(OffersFilterFlag.Alcohol);
            TobaccoOptIn = UserService.AlcoholTobaccoOptIns.HasFlag(OffersFilterFlag.Tobacco);
            var notifyCard = Preferences.Get(PreferencesKey.CARD_FOR_NOTIFY_OFFERS, "");
            // Alerts read as on only when the stored card equals this member's card. A previous
            // member's setting on the same device, or an empty stored value, reads as off.
            NotifyNearbyOffers = !string.IsNullOrEmpty(notifyCard) && notifyCard == UserService.CardNumber;
            OnCustomFieldsLoaded();
        }

        protected override void OnCustomFieldsLoaded()
        {
            // The stored value wins; when the info has none, the field keeps its current value.
            foreach (var field in CustomEnrollmentFields)
                field.Value = UserService.UserInfo.GetString(field.Name) ?? field.Value;
        }

        internal override List<NameValue> GatherEnrollmentParameters()
        {
            var parameters = base.GatherEnrollmentParameters();
            parameters.Add(new NameValue("Prefix", Prefix.Value));
            parameters.Add(new NameValue("LastName", LastName.Value));
            parameters.Add(new NameValue("Address1", Address1.Value));
            // Unpadded year-month-day: 5 March 1990 becomes "1990-3-5". A null birth date sends a
            // null value.
            parameters.Add(new NameValue("BirthDate", BirthDate.Value?.ToString("yyyy-M-d")));
            return parameters;
        }

        public override async Task Submit()
        {
            // Without internet a toast shows and nothing else happens.
            if (_api.ToastIfNoInternet())
                return;

            ValidateAllFields();
            // Validation errors stop the call before the button is disabled or loading is shown.
            if (HasErrors)
                return;

            SubmitButtonEnabled = false;
            UserDialogs.ShowLoading(Strings.SettingsSubmitButton);
            try
            {
                var result = await UserService.Update(GatherEnrollmentParameters());
                // Hidden before any alert, so no dialog sits over the loading overlay. The finally
                // block hides it again for the failure path.
                UserDialogs.HideLoading();
                switch (result.Response)
                {
                    case UserServiceUIResponse.UpdateSucceeded:
                        // Saved only on success. An empty string turns alerts off, which matches
                        // the check in LoadUserInfo.
                        Preferences.Set(PreferencesKey.CARD_FOR_NOTIFY_OFFERS, NotifyNearbyOffers ? UserService.CardNumber : "");
                        await _geofencingService.ToggleGeoFences(NotifyNearbyOffers, null);
                        RaisePropertyChanged(nameof(ActivateNotifyCommand));
                        UserDialogs.Toast(Strings.ProfileUpdatedMessage);
                        break;
                    case UserServiceUIResponse.PhoneVerificationRequired:
                        // A changed phone needs verification; the popup is opened, not awaited.
                        UserService.Popup_VerifyPhone(_offersService, Mobile.Value);
                        break;
                    case UserServiceUIResponse.DuplicatePhone:
                        await PageDialogService.DisplayAlertAsync(Strings.GlobalErrorTitle, Strings.DuplicatePhoneMessage, Strings.GlobalOkButton);
                        break;
                    default:
                        // Any other response shows the service's own error message.
                        await PageDialogService.DisplayAlertAsync(Strings.GlobalErrorTitle, result.ErrorMessage, Strings.GlobalOkButton);
                        break;
                }
            }
            finally
            {
                UserDialogs.HideLoading();
                SubmitButtonEnabled = true;
            }
        }

        async Task DeleteAccount()
        {
            if (_api.ToastIfNoInternet())
                return;
            // The confirm button reuses the delete label. Cancel returns false and stops here.
            if (!await PageDialogService.DisplayAlertAsync(Strings.DeleteAccountButtonText, Strings.DeleteAccountConfirmMessage, Strings.DeleteAccountButtonText, Strings.GlobalCancelButton))
                return;

            UserDialogs.ShowLoading();
            var response = await _api.DeleteAccount(UserService.CardNumber, true);
            UserDialogs.HideLoading();
            if (!response.Succeeded)
            {
                // The server message falls back to the HTTP exception's message.
                await PageDialogService.DisplayAlertAsync(Strings.GlobalErrorTitle, response.Message ?? response.HttpException?.Message, Strings.GlobalOkButton);
                return;
            }

            // Signed out as the menu's logout does.
            _offersService.TrackAllOffersNow();
            // The next member's offers and clips are fetched for her, not kept from this member.
            _offersService.LastOffersUpdate = _offersService.LastBybeOffersUpdate = DateTime.MinValue;
            // Logout comes after the tracking flush and the timestamp reset.
            UserService.Logout();
            // The setting picks the exit. Home goes with a "UserLoggedOut" message for listeners;
            // otherwise the absolute URI replaces the navigation stack with the landing page.
            if (Settings.LaunchDirectlyToHome.ToBoolean())
            {
                NavigationService.GoHome();
                MessagingCenter.Send<object>(this, "UserLoggedOut");
            }
            else
            {
                await NavigationService.NavigateAsync("/navigation/landing");
            }
        }

        internal override void OnIsActive()
        {
            base.OnIsActive();
            // Reloads on every activation and is not awaited, so later edits come from fresh
            // stored values.
            _ = LoadUserInfo();
        }
    }
}
