// Stand-in for the online service's user settings calls (IUserSettingsService), kept in a file in its folder.
using System.Collections.Generic;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Interfaces;

namespace OnlineService
{
    /// <summary>
    /// Keeps each settings document as text under its name in usersettings.json in the stand-in's folder.
    /// </summary>
    public class UserSettingsService : IUserSettingsService
    {
        public const string UserSettingsFileName = "usersettings.json";

        private readonly string root;

        public UserSettingsService()
        {
            this.root = OnlineServiceFolder.Root;
        }

        public Task<string> GetUserSettingsAsync(string settingsName)
        {
            var settings = OnlineServiceFolder.Read<Dictionary<string, string>>(this.root, UserSettingsFileName);
            string userSettings;
            return Task.FromResult(settingsName != null && settings.TryGetValue(settingsName, out userSettings) ? userSettings : null);
        }

        public Task<bool> SaveUserSettingsAsync(string settingsName, string userSettings)
        {
            if (string.IsNullOrEmpty(settingsName))
            {
                return Task.FromResult(false);
            }

            var settings = OnlineServiceFolder.Read<Dictionary<string, string>>(this.root, UserSettingsFileName);
            settings[settingsName] = userSettings;
            OnlineServiceFolder.Write(this.root, UserSettingsFileName, settings);
            return Task.FromResult(true);
        }
    }
}
