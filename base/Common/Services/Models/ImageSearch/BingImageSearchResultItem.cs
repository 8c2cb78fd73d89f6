using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models.ImageSearch
{
    /// <summary>
    /// One result set of a Bing image search: its images.
    /// </summary>
    public class BingImageSearchResultItem
    {
        [JsonProperty("Image")]
        public BingImage[] Images { get; set; }
    }
}
