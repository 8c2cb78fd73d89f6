using System;
using System.IO;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// The program keeps its data in a folder named by the storage identifier in the user's local application data,
    /// or in the folder the registry's StorageRoot value names when that folder exists. Each user's data is in a
    /// folder named by the user's id under it.
    /// </summary>
    public abstract class UserStoragePathProvider : IUserStoragePathProvider
    {
        private const string StorageRootRegistryValue = "StorageRoot";

        private readonly IPreferencesDataStorage preferencesDataStorage;

        protected UserStoragePathProvider(IPreferencesDataStorage preferencesDataStorage, IStorageIdentifierProvider storageIdentifierProvider,
                                          IFileManager fileManager, IRegistryStorage registryStorage, IStructuredLogging structuredLogging)
        {
            this.preferencesDataStorage = preferencesDataStorage;

            string defaultStorageRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), storageIdentifierProvider.RootFolderName);
            string registryStorageRoot = registryStorage.GetValue(StorageRootRegistryValue);
            // A missing or empty registry value means the default root, and nothing is logged.
            if (string.IsNullOrEmpty(registryStorageRoot))
            {
                this.LorvinoStorageRoot = defaultStorageRoot;
            }
            else if (fileManager.DirectoryExists(registryStorageRoot))
            {
                this.LorvinoStorageRoot = registryStorageRoot;
            }
            else
            {
                // A registry value naming a folder that does not exist is logged as a startup
                // error. The default root is used instead, and the named folder is not created.
                structuredLogging.Create(ActionLogFieldValues.Error, ObjectLogFieldValues.None, TriggerLogFieldValues.ApplicationStartup)
                                 .WithErrorMessage("The storage root named in the registry does not exist: " + registryStorageRoot)
                                 .LogError();
                this.LorvinoStorageRoot = defaultStorageRoot;
            }
        }

        /// <summary>
        /// Fixed at construction, so a later change to the registry value or the folder affects
        /// only a new instance.
        /// </summary>
        public string LorvinoStorageRoot { get; }

        public virtual string GetLorvinosRootPath()
        {
            return Path.Combine(GetUserFolder(), "lorvinos");
        }

        public virtual string GetLorvinoFilesRootPath(Lid lid)
        {
            return Path.Combine(GetLorvinosRootPath(), lid.Value);
        }

        public virtual string GetCachePath()
        {
            return Path.Combine(GetUserFolder(), "cache");
        }

        public virtual string GetPersonalLibraryCacheFolder()
        {
            return Path.Combine(GetCachePath(), "PersonalLibrary");
        }

        public virtual ITemporaryDirectory GetTemporaryDirectory()
        {
            return new TemporaryDirectory(Path.Combine(GetCachePath(), "Temp"));
        }

        private string GetUserFolder()
        {
            var userId = this.preferencesDataStorage.UserAccount?.UserId;
            if (userId == null)
            {
                throw new InvalidOperationException("Nobody is signed in, so there is no user folder.");
            }

            return Path.Combine(this.LorvinoStorageRoot, userId.Value);
        }
    }
}
