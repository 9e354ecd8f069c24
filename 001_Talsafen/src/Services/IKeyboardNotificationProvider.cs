/*
 * Declares a start and a stop call for keyboard notifications.
 */
namespace Talsafen.Services
{
    public interface IKeyboardNotificationProvider
    {
        void StartNotifying();
        void StopNotifying();
    }
}
