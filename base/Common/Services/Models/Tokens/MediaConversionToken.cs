using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models.Tokens
{
    /// <summary>
    /// A call the conversion service lets the page make next: start, check or finish a conversion.
    /// </summary>
    public class MediaConversionToken
    {
        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
