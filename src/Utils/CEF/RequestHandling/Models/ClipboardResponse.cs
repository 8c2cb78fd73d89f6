using Newtonsoft.Json;

namespace Lorvino.Desktop.Utils.Cef.RequestHandling.Models
{
    /// <summary>
    /// A pasted media file the presentation does not have yet: the path of its cached copy and its size.
    /// </summary>
    public class ClipboardResponse
    {
        [JsonProperty("path")]
        public string Path { get; set; }

        [JsonProperty("size")]
        public long Size { get; set; }
    }
}
