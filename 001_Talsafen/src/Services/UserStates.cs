/*
 * Enumerates two user states, NotLoggedIn (0) and LoggedIn (1).
 */
namespace Talsafen.Services
{
    public enum UserStates
    {
        /// <summary>
        /// As value 0, this is the default for unassigned fields.
        /// </summary>
        NotLoggedIn,
        LoggedIn
    }
}
