/*
 * Exposes one read-only string, BaseUrl, to whatever needs it.
 */
namespace Talsafen.Services
{
    public interface IBaseUrlService
    {
        string BaseUrl { get; }
    }
}
