using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models.ServiceRequestResults
{
    /// <summary>
    /// The version of a presentation's online content.
    /// </summary>
    public class OnlineLorvinoXmlVersionResult
    {
        [JsonProperty("version")]
        public uint Version { get; set; }
    }
}
