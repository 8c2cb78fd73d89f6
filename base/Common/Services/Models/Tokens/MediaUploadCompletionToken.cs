using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models.Tokens
{
    /// <summary>
    /// Where the page reports that an upload's file has been sent.
    /// </summary>
    public class MediaUploadCompletionToken
    {
        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
