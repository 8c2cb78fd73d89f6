using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models.ServiceRequestResults
{
    /// <summary>
    /// The media a finished conversion job made.
    /// </summary>
    public class MediaConversionFinishResult
    {
        [JsonProperty("mediaEntries")]
        public MediaUploadResult[] MediaEntries { get; set; }
    }
}
