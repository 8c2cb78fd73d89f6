using System.Collections.Generic;
using JalleRio.Windows.Common.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JalleRio.Windows.Desktop.Utils.CEF.Models
{
    /// <summary>
    /// One log message sent by the editor page: the page's own fields are kept as they came, the desktop
    /// program adds its own.
    /// </summary>
    public class LegacyLogMessageData
    {
        [JsonProperty("oid", NullValueHandling = NullValueHandling.Ignore)]
        public Oid Oid { get; set; }

        [JsonProperty("desktop_app_session_id")]
        public string DesktopAppSessionId { get; set; }

        [JsonProperty("desktop_app_network_status")]
        public string DesktopAppNetworkStatus { get; set; }

        [JsonProperty("desktop_app_language")]
        public string DesktopAppLanguage { get; set; }

        [JsonProperty("desktop_os")]
        public string DesktopOS { get; set; }

        [JsonProperty("desktop_app_version")]
        public string DesktopAppVersion { get; set; }

        [JsonExtensionData]
        public IDictionary<string, JToken> Fields { get; set; } = new Dictionary<string, JToken>();
    }
}
