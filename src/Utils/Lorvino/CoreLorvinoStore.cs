/*
 * Extends the shared lorvino store with local creation from an embedded default XML, realignment
 * of descriptors whose Lid does not match their folder, and recovery of descriptors from XML
 * alone. Loading flows through LoadLorvinoDescriptorFromFile. When the base loader returns null,
 * the folder is probed for parseable XML and an empty descriptor is built for it. After an upload,
 * the synced, online and hash fields are written together and the descriptor is saved.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using Newtonsoft.Json;
using Lorvino.Desktop.Interfaces.Lorvino;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Logging.Models.LogFields;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils.Lorvino;
using JalleRio.Windows.Desktop.Utils;

namespace Lorvino.Desktop.Utils.Lorvino
{
    /// <summary>
    /// Shared means MEF hands out one store instance per container.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CoreLorvinoStore : LorvinoStore, ICoreLorvinoStore
    {
        private readonly IFileManager fileManager;
        private readonly ISerializationHelper serializationHelper;
        private readonly I18n i18n;
        private readonly ICoreLorvinoXmlProcessor lorvinoXmlProcessor;
        private readonly IEmbeddedResourceManager embeddedResourceManager;
        private readonly IStructuredLogging structuredLogging;
        private readonly IRobustFileManager robustFileManager;
        private readonly ILorvinoDescriptorFactory lorvinoDescriptorFactory;

        public CoreLorvinoStore(IProductCapabilities productCapabilities,
            IFileManager fileManager,
            ISerializationHelper serializationHelper,
            I18n i18n,
            IEmbeddedResourceManager embeddedResourceManager,
            IMediaManager mediaManager,
            IUserStoragePathProvider userStoragePathProvider,
            IThumbnailImageCache thumbnailImageCache,
            ICoreLorvinoXmlProcessor lorvinoXmlProcessor,
            IStructuredLogging structuredLogging,
            IKeyGenerator keyGenerator,
            IRobustFileManager robustFileManager,
            ILorvinoDescriptorFactory lorvinoDescriptorFactory)
            : base(productCapabilities, fileManager, serializationHelper, mediaManager, userStoragePathProvider, thumbnailImageCache, structuredLogging, keyGenerator, robustFileManager, lorvinoDescriptorFactory)
        {
            this.fileManager = fileManager;
            this.serializationHelper = serializationHelper;
            this.i18n = i18n;
            this.lorvinoXmlProcessor = lorvinoXmlProcessor;
            this.embeddedResourceManager = embeddedResourceManager;
            this.structuredLogging = structuredLogging;
            this.robustFileManager = robustFileManager;
            this.lorvinoDescriptorFactory = lorvinoDescriptorFactory;
        }

        /// <summary>
        /// The descriptor is added and saved before the default XML is written under its Lid. When
        /// that XML write reports failure, the method returns null instead of the descriptor.
        /// </summary>
        public override async Task<LorvinoDescriptor> CreateNewLocalLorvino()
        {
            var lorvinoDescriptor = lorvinoDescriptorFactory.CreateLocal(GenerateNewUniqueLid());
            var defaultLorvinoXml = embeddedResourceManager.ReadResourceFile("Assets.Editor.flash.defaultLorvino.xml");
            await AddAndSaveLorvinoDescriptorAsync(lorvinoDescriptor);
            if (!await SaveLorvinoXmlAsync(lorvinoDescriptor.Lid, defaultLorvinoXml))
            {
                return null;
            }

            return lorvinoDescriptor;
        }

        /// <summary>
        /// The processor works synchronously, so its result is wrapped in an already completed
        /// task.
        /// </summary>
        public override Task<string> UpdateLorvinoXmlWithUploadedMediaEntities(string lorvinoXml, System.Collections.Generic.IDictionary<string, UploadMediaEntity> mediaEntities)
        {
            return Task.FromResult(lorvinoXmlProcessor.UpdateMediaProperties(lorvinoXml, mediaEntities));
        }

        /// <summary>
        /// The folder name is treated as the authoritative Lid. When the stored Lid differs
        /// ignoring case, the descriptor takes the folder's Lid and a localized "copy of" title.
        /// The descriptor file is then rewritten, but only when serialization returns non-null
        /// text.
        /// </summary>
        public override async Task BeforeLoadingLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor, string lorvinoFullPath)
        {
            // Trimming the trailing separator makes GetFileName return the last folder segment,
            // e.g. "C:\data\abc\" gives "abc" rather than an empty string.
            var folderLid = Path.GetFileName(lorvinoFullPath.TrimEnd(Path.DirectorySeparatorChar));
            if (!string.Equals(lorvinoDescriptor.Lid.Value, folderLid, StringComparison.OrdinalIgnoreCase))
            {
                var copyOfCaption = i18n.CopyOf(lorvinoDescriptor.Title).Value;
                lorvinoDescriptor.FixInvalidMakeACopyResult(Lid.Create(folderLid), copyOfCaption);
                var lorvinoDescriptorJson = serializationHelper.Serialize(lorvinoDescriptor);
                if (lorvinoDescriptorJson != null)
                {
                    await robustFileManager.WriteTextFileExclusivelyAsync(
                        Path.Combine(lorvinoFullPath, LorvinoDescriptorFileName), lorvinoDescriptorJson);
                }
            }
        }

        public override async Task<LorvinoDescriptor> LoadLorvinoDescriptorFromFile(string lorvinoFolder)
        {
            var lorvinoDescriptor = await base.LoadLorvinoDescriptorFromFile(lorvinoFolder);
            // The recovery path runs only when the base loader yields null.
            return lorvinoDescriptor ?? await CreateNewDescriptorForOwnerIfXmlIsPresentAndCanBeLoaded(lorvinoFolder);
        }

        /// <summary>
        /// The Lid comes from the folder name. A missing or zero-length XML file, or text that is
        /// only whitespace, returns null before any parsing.
        /// </summary>
        public virtual async Task<LorvinoDescriptor> CreateNewDescriptorForOwnerIfXmlIsPresentAndCanBeLoaded(string lorvinoFolder)
        {
            var lid = Lid.Create(fileManager.GetFileName(lorvinoFolder));
            var xmlPath = GetLorvinoXmlFilePath(lid);
            if (fileManager.GetFileSize(xmlPath) <= 0)
                return null;
            var text = await robustFileManager.ReadTextWithoutLockingAsync(xmlPath);
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            try
            {
                // The parse only validates the XML and its result is discarded. Any exception it
                // throws is caught below and turns into null, so nothing is recovered from
                // unreadable XML.
                new XmlDocument().LoadNormalizedXmlContent(text);
                var lorvinoDescriptor = lorvinoDescriptorFactory.CreateEmpty(lid);
                lorvinoDescriptor.Title = $"Recovered lorvino - {lid}";
                return lorvinoDescriptor;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// When the stored SyncedVersion exceeds the uploaded one, e.g. 5 against 3, the mismatch
        /// is logged. The fields are still set to 3 afterwards, so the upload always wins. The
        /// return value is the save result.
        /// </summary>
        public async Task<bool> SaveLorvinoDescriptorAfterUploadAsync(LorvinoDescriptor lorvinoDescriptor, uint uploadedLorvinoVersion, string lorvinoXmlHash)
        {
            if (lorvinoDescriptor.SyncedVersion.HasValue)
            {
                if (lorvinoDescriptor.SyncedVersion.Value > uploadedLorvinoVersion)
                {
                    structuredLogging.Create(ActionLogFieldValues.LorvinoUploadVersionInfo,
                            ObjectLogFieldValues.Lorvino,
                            TriggerLogFieldValues.UserClick)
                        .WithLorvinoIds(lorvinoDescriptor)
                        .WithInvalidSyncedVersionInfo(lorvinoDescriptor.SyncedVersion.Value, uploadedLorvinoVersion)
                        .Log();
                }
            }
            lorvinoDescriptor.SyncedVersion = uploadedLorvinoVersion;
            lorvinoDescriptor.OnlineVersion = uploadedLorvinoVersion;
            lorvinoDescriptor.UploadedHash = lorvinoXmlHash;
            lorvinoDescriptor.IsLorvinoDescriptorDownloadedFromServer = true;
            return await SaveLorvinoDescriptorAsync(lorvinoDescriptor);
        }
    }
}
