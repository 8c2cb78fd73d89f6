using Newtonsoft.Json;
using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// A presentation of the online account as a folder listing gives it.
    /// </summary>
    public class RemoteLorvinoInFolder : RemoteLorvino
    {
        /// <summary>
        /// The schema of the presentation's content; each product handles its own.
        /// </summary>
        [JsonProperty("schema")]
        public string Schema { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("privacyLevel")]
        public DesktopPrivacyLevel PrivacyLevel { get; set; }

        /// <summary>
        /// The folder it is filed in; null when it is in none.
        /// </summary>
        [JsonProperty("fid")]
        public string Fid { get; set; }
    }
}
