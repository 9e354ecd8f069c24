/*
 * Declares asynchronous Bybe calls that list offers and stores, and that clip a given offer.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Talsafen.Models.Bybe;

namespace Talsafen.Api
{
    public interface IBybeApi
    {
        Task<List<BybeOffer>> GetAllOffersAsync();
        Task<Clip> ClipOfferAsync(BybeOffer offer);
        Task<List<Store>> GetAllStoresAsync();
    }
}
