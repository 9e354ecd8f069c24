/*
 * Prism event whose subscribers receive a UserInfoViewModel payload each time it is published.
 */
using Talsafen.ViewModels;
using Prism.Events;

namespace Talsafen.Events
{
    public class CustomFieldEvent : PubSubEvent<UserInfoViewModel> { }
}
