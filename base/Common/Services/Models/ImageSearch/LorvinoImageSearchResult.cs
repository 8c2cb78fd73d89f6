using System.Collections.Generic;
using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models.ImageSearch
{
    /// <summary>
    /// The answer of the product's own image search: the found images by id.
    /// </summary>
    public class LorvinoImageSearchResult
    {
        [JsonProperty("items")]
        public Dictionary<string, LorvinoImageSearchItem> Items { get; set; }
    }
}
