/*
 * Prism event whose payload is a user info view model instance.
 */
using Talsafen.ViewModels;
using Prism.Events;

namespace Talsafen.Events
{
    public class CustomEnrollmentFieldEvent : PubSubEvent<UserInfoViewModel>
    {
    }
}
