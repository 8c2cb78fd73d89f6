/*
 * Reads the updater settings by passing a fixed relative path to the base class's generic settings
 * reader. It is registered as a shared MEF part, so one instance serves all importers.
 */
using System.ComponentModel.Composition;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Models;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Desktop.Utils;

namespace Lorvino.Desktop.Utils.App
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CoreApplicationSettingsManager : ApplicationSettingsManager, ICoreApplicationSettingsManager
    {
        /// <summary>
        /// Relative path handed to the base GetSettings. The file manager supplied to the base
        /// class determines how the path is resolved.
        /// </summary>
        private const string UpdaterConfigPath = "Settings/updater.json";

        public CoreApplicationSettingsManager(
            IFileManager fileManager,
            JalleRio.Windows.Common.Interfaces.ISerializationHelper serializationHelper)
            : base(fileManager, serializationHelper)
        {
        }

        public UpdaterSettings GetUpdaterConfiguration()
        {
            return GetSettings<UpdaterSettings>(UpdaterConfigPath);
        }
    }
}
