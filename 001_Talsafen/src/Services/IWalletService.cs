/*
 * Declares one asynchronous call that adds a card to a wallet.
 */
using System.Threading.Tasks;

namespace Talsafen.Services
{
    public interface IWalletService
    {
        Task AddCardToWallet();
    }
}
