using System.Collections.Generic;
using Newtonsoft.Json;



namespace Talsafen.Api.Responses
{
    public class MemberGroupResponse
    {

        /// <summary>
        /// The JSON "memberGroup" value is an object, and each of its property names becomes a key
        /// in this dictionary.
        /// </summary>
        [JsonProperty("memberGroup")]
        public Dictionary<string, MemberGroup> MemberGroup { get; set; }

    }

    public class MemberGroup
    {

        [JsonProperty("groupnumber")]
        public string GroupNumber { get; set; }

        /// <summary>
        /// Expiration values stay as raw strings, because nothing here parses them into dates.
        /// </summary>
        [JsonProperty("expirations")]
        public string[] Expirations { get; set; }

        /// <summary>
        /// Unlike its neighbours, this JSON name is capitalised.
        /// </summary>
        [JsonProperty("MembershipExpires")]
        public string MembershipExpires { get; set; }

        [JsonProperty("isRegistrationGroup")]
        public bool IsRegistrationGroup { get; set; }


        [JsonProperty("times")]
        public int Times { get; set; }


    }


}
