using JalleRio.Windows.Common.Services.Models.Tokens;
using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models.ServiceRequestResults
{
    /// <summary>
    /// A started conversion job, with the call that checks its progress.
    /// </summary>
    public class MediaConversionInitResult
    {
        [JsonProperty("jobId")]
        public string JobId { get; set; }

        [JsonProperty("conversionStatusToken")]
        public MediaConversionToken ConversionStatusToken { get; set; }
    }
}
