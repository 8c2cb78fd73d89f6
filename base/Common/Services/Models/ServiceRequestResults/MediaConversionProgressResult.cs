using JalleRio.Windows.Common.Services.Models.Tokens;
using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models.ServiceRequestResults
{
    /// <summary>
    /// How far a conversion job has got; once it is done, the call that collects its result.
    /// </summary>
    public class MediaConversionProgressResult
    {
        /// <summary>
        /// The percentage done.
        /// </summary>
        [JsonProperty("progress")]
        public double Progress { get; set; }

        /// <summary>
        /// Null until the job is done.
        /// </summary>
        [JsonProperty("conversionFinishedToken")]
        public MediaConversionToken ConversionFinishedToken { get; set; }
    }
}
