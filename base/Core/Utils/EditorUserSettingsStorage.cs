using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Services.Interfaces;

namespace JalleRio.Windows.Core.Utils
{
    /// <summary>
    /// Keeps the editor's user settings, a JSON object, in a file under the program's storage and
    /// with the user's online account; the file is removed when the user signs out.
    /// </summary>
    [InheritedExport]
    public abstract class EditorUserSettingsStorage
    {
        private const string EmptySettings = "{}";

        private readonly IFileManager fileManager;
        private readonly IUserSettingsService userSettingsService;
        private readonly ISerializationHelper serializationHelper;
        private readonly IUserStoragePathProvider userStoragePathProvider;

        protected EditorUserSettingsStorage(IFileManager fileManager, IUserSettingsService userSettingsService, ISerializationHelper serializationHelper, IUserStoragePathProvider userStoragePathProvider, IUserAuthenticator userAuthenticator)
        {
            this.fileManager = fileManager;
            this.userSettingsService = userSettingsService;
            this.serializationHelper = serializationHelper;
            this.userStoragePathProvider = userStoragePathProvider;

            userAuthenticator.LoginStateChanged.Subscribe(isLoggedIn =>
            {
                if (!isLoggedIn)
                {
                    this.fileManager.DeleteFile(UserSettingsFilePath);
                }
            });
        }

        /// <summary>
        /// Name of the settings file; the online account keeps the settings under the same name.
        /// </summary>
        public abstract string UserSettingsFileName { get; }

        public string UserSettingsFilePath => Path.Combine(userStoragePathProvider.LorvinoStorageRoot, UserSettingsFileName);

        /// <summary>
        /// Returns the settings kept on this machine; when there are none, those kept with the
        /// account, which are then kept locally too; "{}" when neither has any.
        /// </summary>
        public virtual async Task<string> LoadAsync()
        {
            if (fileManager.FileExists(UserSettingsFilePath))
            {
                var localSettings = fileManager.ReadTextFile(UserSettingsFilePath);
                if (IsSettingsObject(localSettings))
                {
                    return localSettings;
                }
            }

            string onlineSettings;
            try
            {
                onlineSettings = await userSettingsService.GetUserSettingsAsync(UserSettingsFileName);
            }
            catch (Exception)
            {
                return EmptySettings;
            }

            if (!IsSettingsObject(onlineSettings))
            {
                return EmptySettings;
            }

            fileManager.WriteTextFile(UserSettingsFilePath, onlineSettings);
            return onlineSettings;
        }

        /// <summary>
        /// Writes the settings to the file and sends them to the account; false when they are not
        /// a JSON object or the file cannot be written. Failing to reach the server keeps the local save.
        /// </summary>
        public virtual async Task<bool> SaveAsync(string userSettings)
        {
            if (!IsSettingsObject(userSettings) || !fileManager.WriteTextFile(UserSettingsFilePath, userSettings))
            {
                return false;
            }

            try
            {
                await userSettingsService.SaveUserSettingsAsync(UserSettingsFileName, userSettings);
            }
            catch (Exception)
            {
                // The settings stay saved on this machine and are sent with the next save.
            }

            return true;
        }

        private bool IsSettingsObject(string userSettings)
        {
            if (string.IsNullOrWhiteSpace(userSettings))
            {
                return false;
            }

            try
            {
                return serializationHelper.Deserialize<Dictionary<string, object>>(userSettings) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
