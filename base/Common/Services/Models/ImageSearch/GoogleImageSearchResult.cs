using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models.ImageSearch
{
    /// <summary>
    /// The answer of the Google image search, as the editor page reads it.
    /// </summary>
    public class GoogleImageSearchResult
    {
        [JsonProperty("responseData")]
        public GoogleImageSearchData ImageSearchResult { get; set; }
    }
}
