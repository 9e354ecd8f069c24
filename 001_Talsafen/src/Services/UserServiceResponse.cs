/*
 * Carries the result of a user-service call: a UI response plus an optional field name and error
 * message, all left null by the parameterless constructor.
 */
using Talsafen.Api;
using P42.Utils;
using System.Security.Cryptography;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Talsafen.Services
{
    public class UserServiceResponse
    {
        public UserServiceResponse()
        {
        }


        /// <summary>
        /// Field and ErrorMessage default to null, so a caller can pass only the response.
        /// </summary>
        public UserServiceResponse(UserServiceUIResponse resp, string Field = null, string ErrorMessage = null)
        {
            this.ErrorMessage = ErrorMessage;
            Response = resp;
            this.Field = Field;
        }

        public string ErrorMessage { get; set; }
        public UserServiceUIResponse Response { get; set; }
        public string Field { get; set; }
    }

}
