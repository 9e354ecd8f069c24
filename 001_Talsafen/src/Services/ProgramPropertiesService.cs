/*
 * Fetches program properties through the injected API and caches the unique-phone flag for later
 * reads. Callers must await UpdateProperties before IsUniquePhone reflects server data; until then
 * it stays false.
 */
using Talsafen.Extensions;
using Talsafen.Api;
using Talsafen.Models;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Talsafen.Services
{
    public class ProgramPropertiesService : IProgramPropertiesService
    {
        private IKickbackApi _kickbackApi;

        public bool IsUniquePhone { get; private set; }

        public ProgramPropertiesService(IKickbackApi kickbackApi)
        {
            _kickbackApi = kickbackApi;
        }

        /// <summary>
        /// Grabs all program properties from the server
        /// </summary>
        /// <returns>true for successful retrieval, false for failure</returns>
        public async Task<bool> UpdateProperties()
        {
            var response = await _kickbackApi.GetProgramProperties();
            // A failed response returns false without touching IsUniquePhone, so any value from an
            // earlier successful call remains.
            if (!response.Succeeded)
            {
                return false;
            }

            // Unique Phones
            if (response.Data.TryGetValue("unique_phone_numbers", out string isUniqueString))
            {
                // A missing key leaves the flag unchanged, and the method still returns true.
                IsUniquePhone = isUniqueString.ToBoolean();
            }

            return true;

        }
    }
}
