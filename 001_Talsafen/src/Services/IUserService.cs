/*
 * Describes the member account: login state, profile fields, age and phone verification flags,
 * balance, extras, member groups, issues and redemptions. Its asynchronous calls cover login,
 * registration, update, card and activation-code checks, and age verification. Register and Login
 * also take an IOffersService beside their name-value list. UserServiceUIResponse lists the
 * outcome codes for these flows.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Talsafen.Api.Responses;
using Talsafen.Helpers;
using Talsafen.Models;
using Talsafen.ViewModels;
using Xamarin.Essentials;

namespace Talsafen.Services
{
    public interface IUserService
    {
        bool IsLoggedIn { get; }
        /// <summary>
        /// goHomeAfterPopUp defaults to false, so a plain call passes false.
        /// </summary>
        bool ShowPopUpOnNotLoggedIn(bool goHomeAfterPopUp = false);

        string[] DayValues { get; }
        string[] YearValues { get; }
        string CardNumber { get; set; }
        string Password { get; set; }
        string FirstName { get; set;}
        string LastName { get; set; }
        string Address { get; set; }
        string City { get; set; }
        string ZipCode { get; set; }
        string ActivationCode { get; set; }
        
		System.DateTime? BirthDate { get; set; }
		string FirebaseToken { get; set; }
        bool ShouldUpdateFirebaseToken { get; set; }

        string Mobile { get; set; }
        string Phone { get; set; }
        OffersFilterFlag AlcoholTobaccoOptIns { get; set; }
        string Email { get; set; }

        /// <summary>
        /// Read-only, unlike the settable IsAgeVerified beside it.
        /// </summary>
        bool IsAgeVerifiedOrNoVerification { get; }
        bool IsAgeVerified { get; set; }
        string AgeCheckerUuid { get; set; }

        bool IsPhoneVerified { get; set; }
        string HashedUserToken { get; set; }
        int Balance { get; set; }
        int ExtrasCount { get; set; }
        List<MemberGroup> MemberGroups { get; set; }
        List<Issue> Issues { get; }
        List<Redemption> Redemptions { get; }

        void Logout();

        Dictionary<string, string> UserInfo { get;  set; }

        Task<bool> GetBalance();

        Task<bool> UpdateExtras();

        Task<bool> GetTransactions();

        /// <summary>
        /// updateRewardsButler defaults to true here and in TryVerifyAge, which also takes a
        /// name-value list.
        /// </summary>
        Task<string> VerifyAge(bool updateRewardsButler = true);

        Task<string> TryVerifyAge(List<NameValue> list, bool updateRewardsButler = true);
        Task<Dictionary<string, string>> GetUserAccountInfo();
        Task<UserServiceResponse> CheckActivationCode(string cardNumber, string activationCode);
        Task<UserServiceResponse> CheckCardNumber(string cardNumber);
        Task<UserServiceResponse> HasActivationCode(string cardNumber);
        Task<UserServiceResponse> Register(List<NameValue> list, IOffersService offersService);
        Task<UserServiceResponse> Update(List<NameValue> values);
        /// <summary>
        /// isCalledFromLightLogIn defaults to false, so ordinary callers omit it.
        /// </summary>
        Task<UserServiceResponse> Login(List<NameValue> values, IOffersService offersService, bool isCalledFromLightLogIn = false);
        bool CheckSecureStoragePassword(string password);
        Task<List<EnrollmentField<string>>> GetCustomEnrollmentFields();
        Task<bool> GetMemberGroups();

        List<string> CheckIsShowRestrictedAllowed();

        /// <summary>
        /// Takes the parameters plus two flags saying whether last name and birth date are
        /// required, and returns a list of strings.
        /// </summary>
        List<string> CheckForMissingAgeVerificationRequirements( List<NameValue> parameters, bool requireLastName, bool requireBirthDate);

        Task GetAllOtherInfoForLoggedInUser();

        /// <summary>
        /// pinToSetOnConfirmPhoneOk defaults to null, so callers without a pin omit it.
        /// </summary>
        bool Popup_VerifyPhone(IOffersService offersService, string phone, string pinToSetOnConfirmPhoneOk = null);

        void RemindToVerifyPhone(IOffersService offersService);

        /// <summary>
        /// CurRestriction uses the CheckedData type, the same type as RestrictionOptions and the
        /// offers service's RadiusOptions.
        /// </summary>
        CheckedData CurRestriction { get; set; }

        List<CheckedData> RestrictionOptions { get; }

        void ValidateCurRestriction();
    }

    public enum UserServiceUIResponse
    {
        LoginSucceeded,
        EnrollSucceeded,
        EnrollValidated,
        CardRegistered,
        CardNotRegistered,
        LoginFailed,
        LoginFailedServerError,
        EnrollFailed,
        UpdateFailed,
        UpdateSucceeded,
        InvalidCard,
        HttpException,
        ValidateCredentialsFailed,
        ActivationCodeExists,
        NoActivationCode,
        ActivationCodeValid,
        ActivationCodeInvalid,

        /// <summary>
        /// These two codes belong to a combined register-and-dispense step rather than to plain
        /// enrollment.
        /// </summary>
        RegisterAndDispenseSuccessful,
        RegisterAndDispenseFailed,

        UpdateFieldFailed,
        DuplicatePhone,
        PhoneVerificationRequired
    }

}
