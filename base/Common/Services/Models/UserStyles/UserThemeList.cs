using System.Collections.Generic;
using Newtonsoft.Json;

namespace JalleRio.Windows.Common.Services.Models.UserStyles
{
    /// <summary>
    /// The user's own themes as the theme service lists them.
    /// </summary>
    public class UserThemeList
    {
        [JsonProperty("user_themes")]
        public List<UserTheme> UserThemes { get; set; }
    }
}
