using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models.UserStyles
{
    /// <summary>
    /// Where a user theme's files are downloaded from.
    /// </summary>
    public class UserThemeContentAccessUrls
    {
        /// <summary>
        /// The theme's CSS.
        /// </summary>
        [JsonProperty("theme_asset")]
        public string ThemeAsset { get; set; }

        [JsonProperty("theme_thumbnail")]
        public string ThemeThumbnail { get; set; }
    }
}
