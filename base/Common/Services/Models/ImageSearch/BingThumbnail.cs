using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models.ImageSearch
{
    /// <summary>
    /// The thumbnail of an image the Bing image search found.
    /// </summary>
    public class BingThumbnail
    {
        /// <summary>
        /// The thumbnail's URL, escaped.
        /// </summary>
        [JsonProperty("MediaUrl")]
        public string EscapedMediaUrl { get; set; }
    }
}
