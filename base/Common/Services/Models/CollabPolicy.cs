using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// Where and with which token the editors of a presentation meet to edit it together.
    /// </summary>
    public class CollabPolicy
    {
        [JsonProperty("hostname")]
        public string Hostname { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }
    }
}
