using System.Collections.Generic;
using JalleRio.Windows.Common.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// A built-in design style of the style list; the fields the program does not read are kept as
    /// they came, so the saved list gives the editor all of them.
    /// </summary>
    public class Style
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        /// <summary>
        /// The URL of the style's animation file.
        /// </summary>
        [JsonProperty("swf")]
        public string Swf { get; set; }

        /// <summary>
        /// The logo the style's CSS names; null when it names none.
        /// </summary>
        [JsonProperty("logo", NullValueHandling = NullValueHandling.Ignore)]
        public MediaEntity Logo { get; set; }

        [JsonExtensionData]
        public IDictionary<string, JToken> OtherFields { get; set; }

        public string GetStyleCssFileName()
        {
            return this.Id + ".css";
        }

        public string GetStyleSwfFileName()
        {
            return this.Id + ".swf";
        }
    }
}
