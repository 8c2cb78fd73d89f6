using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models.ImageSearch
{
    /// <summary>
    /// An image the Bing image search found.
    /// </summary>
    public class BingImage
    {
        [JsonProperty("Thumbnail")]
        public BingThumbnail Thumbnail { get; set; }
    }
}
