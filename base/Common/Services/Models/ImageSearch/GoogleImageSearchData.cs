using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models.ImageSearch
{
    /// <summary>
    /// The found images of a Google image search.
    /// </summary>
    public class GoogleImageSearchData
    {
        [JsonProperty("results")]
        public GoogleImageSearchItem[] Items { get; set; }
    }
}
