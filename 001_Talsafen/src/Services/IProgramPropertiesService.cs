/*
 * Exposes an IsUniquePhone flag and an asynchronous UpdateProperties call returning a bool.
 */
using System.Threading.Tasks;

namespace Talsafen.Services
{
    public interface IProgramPropertiesService
    {
        bool IsUniquePhone { get;  }

        Task<bool> UpdateProperties();
    }
}
