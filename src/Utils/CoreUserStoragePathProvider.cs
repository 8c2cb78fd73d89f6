using System.ComponentModel.Composition;
using System.IO;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Desktop.Utils;
using Lorvino.Desktop.Interfaces;

namespace Lorvino.Desktop.Utils
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CoreUserStoragePathProvider : UserStoragePathProvider, ICoreUserStoragePathProvider
    {
        public CoreUserStoragePathProvider(IPreferencesDataStorage preferencesDataStorage, IStorageIdentifierProvider storageIdentifierProvider, IFileManager fileManager, IRegistryStorage registryStorage, IStructuredLogging structuredLogging
            )
            : base(preferencesDataStorage, storageIdentifierProvider, fileManager, registryStorage, structuredLogging)
        {
            // Set once at construction from the storage root, so later changes to that root are
            // not reflected here.
            UpdateDownloadFolder = Path.Combine(this.LorvinoStorageRoot, "Update");
        }

        /// <summary>
        /// Returns the updater download folder
        /// </summary>
        public virtual string UpdateDownloadFolder { get; }

        /// <summary>
        /// Returns the updater download folder for the given <paramref name="updaterVersion"/>.
        /// </summary>
        /// <param name="updaterVersion">Updater version</param>
        /// <returns>updater download folder for the given version</returns>
        public string GetUpdaterDownloadPath(System.Version updaterVersion)
        {
            return Path.Combine(this.UpdateDownloadFolder, updaterVersion.ToString());
        }
    }
}
