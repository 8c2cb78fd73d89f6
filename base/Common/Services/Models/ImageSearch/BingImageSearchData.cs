using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models.ImageSearch
{
    /// <summary>
    /// The result sets of a Bing image search.
    /// </summary>
    public class BingImageSearchData
    {
        [JsonProperty("results")]
        public BingImageSearchResultItem[] ResultItems { get; set; }
    }
}
