/*
 * Declares a synchronous bearer token getter and an asynchronous lookup of an offers URL.
 */
using System.Threading.Tasks;

namespace Talsafen.Api
{
    public interface ITalrizoApi
    {
        //Bearer access token
        string GetBearerToken();
            
        Task<string> GetOffersUrl();
    }
}
