using JalleRio.Windows.Common.Services.Models.Tokens;
using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models.ServiceRequestResults
{
    /// <summary>
    /// A finished upload of a file the service has to convert, with the call that starts the conversion.
    /// </summary>
    public class MediaUploadResultWithConversionToken : MediaUploadResult
    {
        [JsonProperty("conversionToken")]
        public MediaConversionToken ConversionToken { get; set; }
    }
}
