/*
 * Declares the age verification calls: fetching a status by uuid, and creating a verification from
 * user info given as a list or a dictionary.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Talsafen.Models;

namespace Talsafen.Api
{
	public interface IAgeVerificationApi
	{
		Task<AgeVerificationStatus> GetStatus(string uuid);
		Task<CreateVerificationResponse> CreateVerification(List<NameValue> userInfo);
		Task<CreateVerificationResponse> CreateVerification(Dictionary<string, string> userInfo);
	}
}
