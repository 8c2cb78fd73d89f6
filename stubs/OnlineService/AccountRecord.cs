// Stand-in for the online service: one account as the stand-in's accounts.json holds it.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace OnlineService
{
    /// <summary>
    /// An account of accounts.json: its e-mail address and password, the Facebook access tokens tied to it, and
    /// whether it holds the other app's licence. Its licence for this program is never one that lets it run.
    /// </summary>
    public class AccountRecord
    {
        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("facebookTokens")]
        public List<string> FacebookTokens { get; set; } = new List<string>();

        [JsonProperty("hasOtherAppLicense")]
        public bool HasOtherAppLicense { get; set; }
    }
}
