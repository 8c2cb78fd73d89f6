using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models.Tokens
{
    /// <summary>
    /// An upload the service has opened: where the file goes, and where its end is reported.
    /// </summary>
    public class MediaUploadToken
    {
        [JsonProperty("uploadUrl")]
        public string UploadUrl { get; set; }

        [JsonProperty("completionToken")]
        public MediaUploadCompletionToken CompletionToken { get; set; }
    }
}
