using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JalleRio.Windows.Common.Services.Models.UserStyles
{
    /// <summary>
    /// A theme the user saved; the fields the program does not read (name, source style ...) are
    /// kept as they came.
    /// </summary>
    public class UserTheme
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("content_access_urls")]
        public UserThemeContentAccessUrls ContentAccessUrls { get; set; }

        [JsonExtensionData]
        public IDictionary<string, JToken> OtherFields { get; set; }
    }
}
