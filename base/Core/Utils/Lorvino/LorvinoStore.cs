/*
 * Keeps the descriptors of the presentations on disk in a map keyed by Lid, guarded by one lock.
 * Adding and saving write the descriptor file in the presentation's folder, and removing deletes
 * that folder. Initialize must run first to fill the map from the folders. After that, lookups,
 * Lid generation, adding, saving and removing all work against the map, while content reads and
 * writes go straight to the Lid.xml file. Subclasses create new local presentations, rewrite
 * content after media uploads and hook into loading. File errors are mostly logged and turned into
 * null or false, with the exceptions noted below.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// The presentations of the signed-in user on this machine. Each has a folder named after its
    /// Lid in the user's storage folder, holding its descriptor (descriptor.json), its content
    /// (Lid.xml) and its media.
    /// </summary>
    public abstract class LorvinoStore : ILorvinoStore
    {
        protected const string LorvinoDescriptorFileName = "descriptor.json";

        /// <summary>
        /// Length of the random key that becomes a new Lid.
        /// </summary>
        private const int LidLength = 12;

        private readonly IFileManager fileManager;
        private readonly ISerializationHelper serializationHelper;
        private readonly IUserStoragePathProvider userStoragePathProvider;
        private readonly IThumbnailImageCache thumbnailImageCache;
        private readonly IStructuredLogging structuredLogging;
        private readonly IKeyGenerator keyGenerator;
        private readonly IRobustFileManager robustFileManager;
        /// <summary>
        /// Guards the map; every read and write of it takes this lock, and no await happens inside
        /// it.
        /// </summary>
        private readonly object descriptorsLock = new object();
        private readonly Dictionary<Lid, LorvinoDescriptor> lorvinoDescriptors = new Dictionary<Lid, LorvinoDescriptor>();

        /// <summary>
        /// The product capabilities, media manager and descriptor factory are taken for the
        /// products' stores; the framework's part of the store needs none of them.
        /// </summary>
        protected LorvinoStore(IProductCapabilities productCapabilities,
                               IFileManager fileManager,
                               ISerializationHelper serializationHelper,
                               IMediaManager mediaManager,
                               IUserStoragePathProvider userStoragePathProvider,
                               IThumbnailImageCache thumbnailImageCache,
                               IStructuredLogging structuredLogging,
                               IKeyGenerator keyGenerator,
                               IRobustFileManager robustFileManager,
                               ILorvinoDescriptorFactory lorvinoDescriptorFactory)
        {
            this.fileManager = fileManager;
            this.serializationHelper = serializationHelper;
            this.userStoragePathProvider = userStoragePathProvider;
            this.thumbnailImageCache = thumbnailImageCache;
            this.structuredLogging = structuredLogging;
            this.keyGenerator = keyGenerator;
            this.robustFileManager = robustFileManager;
        }

        public IReadOnlyList<LorvinoDescriptor> LorvinoDescriptors
        {
            get
            {
                lock (this.descriptorsLock)
                {
                    // Returns a copy, so callers can enumerate it while the store changes.
                    return this.lorvinoDescriptors.Values.ToList();
                }
            }
        }

        /// <summary>
        /// Reads the descriptor of each presentation folder; a folder whose descriptor cannot be
        /// read (and, in the products, cannot be rebuilt) is left out, as is a second folder with
        /// a Lid already loaded.
        /// </summary>
        public virtual async Task Initialize()
        {
            // Loading goes into a local map first, which replaces the shared one in a single
            // locked step. Readers therefore see either the old set or the new one, never a
            // half-loaded set.
            var loadedDescriptors = new Dictionary<Lid, LorvinoDescriptor>();
            foreach (var lorvinoFolder in this.fileManager.GetSubFolders(this.userStoragePathProvider.GetLorvinosRootPath()))
            {
                // Folders are read one after another in the order the file manager lists them.
                // When two folders hold the same Lid, the first one listed wins.
                var lorvinoDescriptor = await LoadLorvinoDescriptorFromFile(lorvinoFolder);
                if (lorvinoDescriptor == null)
                {
                    continue;
                }

                await BeforeLoadingLorvinoDescriptor(lorvinoDescriptor, lorvinoFolder);
                // The Lid is checked again after the hook, because an override may change the
                // descriptor.
                if (lorvinoDescriptor.Lid != null && !loadedDescriptors.ContainsKey(lorvinoDescriptor.Lid))
                {
                    loadedDescriptors.Add(lorvinoDescriptor.Lid, lorvinoDescriptor);
                }
            }

            lock (this.descriptorsLock)
            {
                this.lorvinoDescriptors.Clear();
                foreach (var pair in loadedDescriptors)
                {
                    this.lorvinoDescriptors.Add(pair.Key, pair.Value);
                }
            }
        }

        public LorvinoDescriptor GetByLidOrOid(Lid lid, Oid oid)
        {
            lock (this.descriptorsLock)
            {
                LorvinoDescriptor lorvinoDescriptor;
                // A Lid hit wins. The Oid is tried only when the Lid is null or unknown, by a
                // linear scan that returns the first descriptor with that Oid.
                if (lid != null && this.lorvinoDescriptors.TryGetValue(lid, out lorvinoDescriptor))
                {
                    return lorvinoDescriptor;
                }

                if (!oid.IsValid())
                {
                    return null;
                }

                return this.lorvinoDescriptors.Values.FirstOrDefault(descriptor => descriptor.Oid == oid);
            }
        }

        /// <summary>
        /// Folder names are compared without regard to case, as the file system does.
        /// </summary>
        public Lid GenerateNewUniqueLid()
        {
            while (true)
            {
                var lid = Lid.Create(this.keyGenerator.GenerateRandomKey(LidLength));
                bool isUsed;
                lock (this.descriptorsLock)
                {
                    isUsed = this.lorvinoDescriptors.Keys.Any(usedLid => string.Equals(usedLid.Value, lid.Value, StringComparison.OrdinalIgnoreCase));
                }

                // A folder may exist without a loaded descriptor, for instance one left out by
                // Initialize, so the disk is checked too. Either clash draws a new key.
                if (!isUsed && !this.fileManager.DirectoryExists(this.userStoragePathProvider.GetLorvinoFilesRootPath(lid)))
                {
                    return lid;
                }
            }
        }

        public abstract Task<LorvinoDescriptor> CreateNewLocalLorvino();

        public async Task<bool> AddAndSaveLorvinoDescriptorAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            lock (this.descriptorsLock)
            {
                // The indexer replaces any descriptor with the same Lid. The map is updated before
                // the file is written, so the descriptor is in the store even when the save
                // returns false.
                this.lorvinoDescriptors[lorvinoDescriptor.Lid] = lorvinoDescriptor;
            }

            return await SaveLorvinoDescriptorAsync(lorvinoDescriptor);
        }

        public async Task<bool> SaveLorvinoDescriptorAsync(LorvinoDescriptor lorvinoDescriptor)
        {
            var lorvinoDescriptorJson = this.serializationHelper.Serialize(lorvinoDescriptor);
            // When serialization gives null, nothing is written and the result is false.
            if (lorvinoDescriptorJson == null)
            {
                return false;
            }

            try
            {
                await this.robustFileManager.WriteTextFileExclusivelyAsync(GetLorvinoDescriptorFilePath(lorvinoDescriptor.Lid), lorvinoDescriptorJson);
                return true;
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                // Only I/O and access errors are logged and turned into false; other exceptions
                // reach the caller.
                this.structuredLogging.LogException(exception);
                return false;
            }
        }

        public Task<bool> SaveLorvinoXmlAsync(Lid lid, string lorvinoXml, Encoding encoding = null)
        {
            var lorvinoXmlFilePath = GetLorvinoXmlFilePath(lid);
            if (encoding == null)
            {
                // Without an encoding, the file manager's text write chooses the encoding.
                return this.fileManager.WriteTextFileAsync(lorvinoXmlFilePath, lorvinoXml);
            }

            // With an encoding, null content is written as an empty file.
            return this.fileManager.WriteFileAsync(lorvinoXmlFilePath, encoding.GetBytes(lorvinoXml ?? string.Empty));
        }

        public async Task<string> GetLorvinoXmlContent(Lid lid)
        {
            var lorvinoXmlFilePath = GetLorvinoXmlFilePath(lid);
            if (!this.fileManager.FileExists(lorvinoXmlFilePath))
            {
                return null;
            }

            try
            {
                // A missing file gives null, and so do I/O and access errors during the read;
                // other exceptions propagate.
                return await this.robustFileManager.ReadTextWithoutLockingAsync(lorvinoXmlFilePath);
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                this.structuredLogging.LogException(exception);
                return null;
            }
        }

        /// <summary>
        /// False when the folder of the presentation could not be deleted; the presentation is
        /// out of the store either way.
        /// </summary>
        public Task<bool> RemoveLorvinoAsync(Lid lid)
        {
            lock (this.descriptorsLock)
            {
                this.lorvinoDescriptors.Remove(lid);
            }

            // The cached thumbnails are dropped along with the folder, which is deleted with its
            // subfolders.
            this.thumbnailImageCache.RemoveThumbnails(lid);
            // The work is synchronous, and its result is wrapped in a completed task.
            return Task.FromResult(this.fileManager.DeleteFolder(this.userStoragePathProvider.GetLorvinoFilesRootPath(lid), true));
        }

        public abstract Task<string> UpdateLorvinoXmlWithUploadedMediaEntities(string lorvinoXml, IDictionary<string, UploadMediaEntity> mediaEntities);

        /// <summary>
        /// Runs for each descriptor read by Initialize, before it is added; lorvinoFullPath is the
        /// folder it was read from. The framework has nothing to check.
        /// </summary>
        public virtual Task BeforeLoadingLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor, string lorvinoFullPath)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The descriptor stored in the folder; null when it is missing, cannot be read or has no Lid.
        /// </summary>
        public virtual async Task<LorvinoDescriptor> LoadLorvinoDescriptorFromFile(string lorvinoFolder)
        {
            var lorvinoDescriptorFilePath = Path.Combine(lorvinoFolder, LorvinoDescriptorFileName);
            if (!this.fileManager.FileExists(lorvinoDescriptorFilePath))
            {
                return null;
            }

            try
            {
                var lorvinoDescriptorJson = await this.robustFileManager.ReadTextWithoutLockingAsync(lorvinoDescriptorFilePath);
                // An empty or whitespace-only file counts as no descriptor.
                if (string.IsNullOrWhiteSpace(lorvinoDescriptorJson))
                {
                    return null;
                }

                var lorvinoDescriptor = this.serializationHelper.Deserialize<LorvinoDescriptor>(lorvinoDescriptorJson);
                return lorvinoDescriptor?.Lid != null ? lorvinoDescriptor : null;
            }
            catch (Exception exception)
            {
                // Unlike the other reads, any exception here is logged and gives null, including
                // one from deserializing, so a bad descriptor file does not stop Initialize.
                this.structuredLogging.LogException(exception);
                return null;
            }
        }

        protected string GetLorvinoXmlFilePath(Lid lid)
        {
            // The content file sits in the Lid's folder and is named after the Lid; for example,
            // Lid abc gives abc.xml.
            return Path.Combine(this.userStoragePathProvider.GetLorvinoFilesRootPath(lid), lid.Value + ".xml");
        }

        protected string GetLorvinoDescriptorFilePath(Lid lid)
        {
            return Path.Combine(this.userStoragePathProvider.GetLorvinoFilesRootPath(lid), LorvinoDescriptorFileName);
        }
    }
}
