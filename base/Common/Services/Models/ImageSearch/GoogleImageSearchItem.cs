using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models.ImageSearch
{
    /// <summary>
    /// An image the Google image search found.
    /// </summary>
    public class GoogleImageSearchItem
    {
        /// <summary>
        /// The thumbnail's URL, escaped.
        /// </summary>
        [JsonProperty("tbUrl")]
        public string EscapedThumbnailUrl { get; set; }
    }
}
