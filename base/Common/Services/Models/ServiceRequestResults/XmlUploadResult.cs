using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models.ServiceRequestResults
{
    /// <summary>
    /// What the service answers to an uploaded content: the version it stored it as.
    /// </summary>
    public class XmlUploadResult
    {
        [JsonProperty("version")]
        public uint Version { get; set; }
    }
}
