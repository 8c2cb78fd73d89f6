// Stand-in for the online service's user themes (IUserStyleService), kept in its folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Services.Models.UserStyles;
using Newtonsoft.Json.Linq;

namespace OnlineService
{
    /// <summary>
    /// The themes are listed in user-themes.json; a theme's CSS is under themeservice.lorvino.com/themes, served by its
    /// URL (see OnlineServiceFolder.PathOf). The other fields of the form are kept with the theme.
    /// </summary>
    public class UserStyleService : IUserStyleService
    {
        public const string ThemesFileName = "user-themes.json";
        private const string ThemeAssetKey = "theme_asset_content";

        private readonly string root;

        public UserStyleService()
        {
            this.root = OnlineServiceFolder.Root;
        }

        public Task<UserThemeList> DownloadUserStylesListAsync()
        {
            return Task.FromResult(new UserThemeList { UserThemes = ReadThemes() });
        }

        public Task<UserThemeList> CreateNewUserStyleAsync(IDictionary<string, string> formData)
        {
            string css;
            if (!formData.TryGetValue(ThemeAssetKey, out css) || string.IsNullOrEmpty(css))
            {
                return Task.FromResult<UserThemeList>(null);
            }

            var id = Guid.NewGuid().ToString("N");
            var theme = new UserTheme
            {
                Id = id,
                ContentAccessUrls = new UserThemeContentAccessUrls { ThemeAsset = "https://themeservice.lorvino.com/themes/" + id + ".css" },
                OtherFields = formData.Where(field => field.Key != ThemeAssetKey).ToDictionary(field => field.Key, field => (JToken)field.Value)
            };
            var path = OnlineServiceFolder.PathOf(this.root, theme.ContentAccessUrls.ThemeAsset);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, css.GetUtf8EncodedStringFromBase64String());

            var themes = ReadThemes();
            themes.Add(theme);
            OnlineServiceFolder.Write(this.root, ThemesFileName, themes);

            return Task.FromResult(new UserThemeList { UserThemes = themes });
        }

        public Task<UserThemeList> DeleteUserStyleAsync(string id)
        {
            var themes = ReadThemes();
            var theme = themes.FirstOrDefault(candidate => candidate.Id == id);
            if (theme == null)
            {
                return Task.FromResult<UserThemeList>(null);
            }

            themes.Remove(theme);
            OnlineServiceFolder.Write(this.root, ThemesFileName, themes);
            File.Delete(OnlineServiceFolder.PathOf(this.root, theme.ContentAccessUrls.ThemeAsset));

            return Task.FromResult(new UserThemeList { UserThemes = themes });
        }

        private List<UserTheme> ReadThemes()
        {
            return OnlineServiceFolder.Read<List<UserTheme>>(this.root, ThemesFileName);
        }
    }
}
