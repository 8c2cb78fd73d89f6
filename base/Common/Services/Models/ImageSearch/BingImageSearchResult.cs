using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models.ImageSearch
{
    /// <summary>
    /// The answer of the Bing image search, as the editor page reads it.
    /// </summary>
    public class BingImageSearchResult
    {
        [JsonProperty("d")]
        public BingImageSearchData SearchResult { get; set; }
    }
}
