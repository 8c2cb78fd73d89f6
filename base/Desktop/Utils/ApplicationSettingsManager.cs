using System;
using System.IO;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Platform;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Reads the JSON settings files shipped in the program's folder.
    /// </summary>
    public abstract class ApplicationSettingsManager : IApplicationSettingsManager
    {
        private const string GeneralSettingsPath = "Settings/general.json";

        private readonly IFileManager fileManager;
        private readonly ISerializationHelper serializationHelper;
        private ApplicationGeneralSettings applicationGeneralSettings;

        protected ApplicationSettingsManager(IFileManager fileManager, ISerializationHelper serializationHelper)
        {
            this.fileManager = fileManager;
            this.serializationHelper = serializationHelper;
        }

        public ApplicationGeneralSettings ApplicationGeneralSettings =>
            this.applicationGeneralSettings ?? (this.applicationGeneralSettings = GetSettings<ApplicationGeneralSettings>(GeneralSettingsPath) ?? new ApplicationGeneralSettings());

        /// <summary>
        /// The settings in the file at the path relative to the program's folder; null when there is no such file.
        /// </summary>
        protected T GetSettings<T>(string relativePath) where T : class
        {
            string json = this.fileManager.ReadTextFile(Path.Combine(AppContext.BaseDirectory, relativePath));

            return string.IsNullOrWhiteSpace(json) ? null : this.serializationHelper.Deserialize<T>(json);
        }
    }
}
