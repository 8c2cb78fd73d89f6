using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models.ServiceRequestResults
{
    /// <summary>
    /// A finished media upload: the id and URL of the media online.
    /// </summary>
    public class MediaUploadResult
    {
        [JsonProperty("isSucceeded")]
        public bool IsSucceeded { get; set; }

        [JsonProperty("statusCode")]
        public int StatusCode { get; set; }

        [JsonProperty("mediaId")]
        public string MediaId { get; set; }

        [JsonProperty("mediaUrl")]
        public string MediaUrl { get; set; }

        [JsonProperty("mimeType")]
        public string MimeType { get; set; }

        [JsonProperty("originalFileName")]
        public string OriginalFileName { get; set; }
    }
}
