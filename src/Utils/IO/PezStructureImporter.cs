/*
 * Imports an extracted package folder into the local store. LoadAndConvertLorvinoXml reads and
 * converts the package XML, and its result feeds both LoadAndUpdateLorvinoDescriptor (hash and
 * fallback Oid) and FinalizeImport. Each of these reads its source file and then deletes it from
 * rootPath. FinalizeImport renames the assets into "lorvino/Media" and checks for missing media,
 * downloading online items where it can. It then writes the XML beside the media, moves the
 * "lorvino" folder into the store and registers the descriptor. Fonts and YouTube thumbnails are
 * fetched last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Lorvino.Desktop.Interfaces.IO;
using JalleRio.Windows.Common;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Models.Pdom;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Font;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;

namespace Lorvino.Desktop.Utils.IO
{
    public class PezStructureImporter : IPezStructureImporter
    {
        protected readonly IUserStoragePathProvider userStoragePathProvider;
        protected readonly IPreferencesDataStorage preferencesDataStorage;
        protected readonly ICoreLorvinoXmlProcessor lorvinoXmlProcessor;
        protected readonly IFileManager fileManager;
        protected readonly ISerializationHelper serializationHelper;
        protected readonly ILorvinoStore lorvinoStore;
        protected readonly IThumbnailImageCache thumbnailImageCache;
        protected readonly IConnectionHealthChecker connectionHealthChecker;
        protected readonly IPdomServiceProvider pdomServiceProvider;
        protected readonly IFontUpdater fontUpdater;
        protected readonly IMediaManager mediaManager;

        /// <summary>
        /// This is the folder under "lorvino" that UpdateAssetsName fills.
        /// HasMissingMediaInCacheAsync scans the same folder, so both must agree on this name.
        /// </summary>
        public const string LorvinoMediaLibrary = "Media";

        public PezStructureImporter(
            IUserStoragePathProvider userStoragePathProvider,
            IPreferencesDataStorage preferencesDataStorage,
            ICoreLorvinoXmlProcessor lorvinoXmlProcessor,
            IFileManager fileManager,
            ISerializationHelper serializationHelper,
            ILorvinoStore lorvinoStore,
            IThumbnailImageCache thumbnailImageCache,
            IConnectionHealthChecker connectionHealthChecker,
            IPdomServiceProvider pdomServiceProvider,
            IFontUpdater fontUpdater,
            IMediaManager mediaManager)
        {
            this.userStoragePathProvider = userStoragePathProvider;
            this.preferencesDataStorage = preferencesDataStorage;
            this.lorvinoXmlProcessor = lorvinoXmlProcessor;
            this.fileManager = fileManager;
            this.serializationHelper = serializationHelper;
            this.lorvinoStore = lorvinoStore;
            this.thumbnailImageCache = thumbnailImageCache;
            this.connectionHealthChecker = connectionHealthChecker;
            this.pdomServiceProvider = pdomServiceProvider;
            this.fontUpdater = fontUpdater;
            this.mediaManager = mediaManager;
        }

        public virtual async Task FinalizeImport(
            string rootPath,
            ConvertFromPezCompatibleResult xmlConvertResult,
            LorvinoDescriptor lorvinoDescriptor,
            PezStructureImporterSettings settings)
        {
            // With AsNew the stored descriptor carries no Oid from the package.
            if (settings.AsNew)
            {
                lorvinoDescriptor.Oid = null;
            }
            
            // This must run before the media check, because that check looks for each entity's
            // NewFileName in the Media folder that this step creates.
            UpdateAssetsName(rootPath, xmlConvertResult);

            var hasMissingMediaInCache =
                await HasMissingMediaInCacheAsync(rootPath, xmlConvertResult, lorvinoDescriptor);

            // This throws while every file is still under rootPath, before anything is moved into
            // the store or registered.
            if (hasMissingMediaInCache && !settings.IgnoreMissingMedia)
            {
                throw new MissingAssetException();
            }

            // The XML is written into the "lorvino" folder under rootPath first, so the next step
            // moves it together with the media.
            var lorvinoXmlSaveResult = await SaveLorvinoXml(rootPath, xmlConvertResult.Xml, lorvinoDescriptor);

            if (!lorvinoXmlSaveResult)
            {
                throw new Exception();
            }

            // A failed move throws before the descriptor is added, so the store never lists an
            // import whose files did not arrive.
            if (!MoveFolderToLorvinoStore(rootPath, lorvinoDescriptor))
            {
                throw new Exception();
            }

            await lorvinoStore.AddAndSaveLorvinoDescriptorAsync(lorvinoDescriptor);

            if (settings.CheckForMissingFonts)
            {
                // The font download itself is started without being awaited, so this step does not
                // wait for fonts.
                await DownloadMissingFontsInBackground(xmlConvertResult.Xml);
            }

            // This runs whatever the settings say. A thumbnail that fails to download is skipped
            // without an error.
            await DownloadYoutubeThumbnailsAsync(xmlConvertResult.Xml, lorvinoDescriptor.Lid);
        }

        /// <summary>
        /// Returns true when there are missing online items while offline, when any online download
        /// returns Failed, or when any local item is missing. Entities that are already on disk, or
        /// that have a null Url, never count as missing.
        /// </summary>
        public virtual async Task<bool> HasMissingMediaInCacheAsync(
            string rootPath,
            ConvertFromPezCompatibleResult xmlConvertResult,
            LorvinoDescriptor lorvinoDescriptor)
        {
            var extractedFiles = Path.Combine(rootPath, "lorvino", LorvinoMediaLibrary);
            var filesInMediaSet = new HashSet<string>(
                fileManager.GetFiles(extractedFiles, "*.*").Select(t => Path.GetFileName(t)),
                StringComparer.OrdinalIgnoreCase);

            // The query is lazy. Each Any and the foreach below run the filter and
            // CreateMediaEntity again, so every call in these lambdas happens once per
            // enumeration.
            var mediaEntitiesToDownload = xmlConvertResult.MediaEntities
                .Where(entity => !filesInMediaSet.Contains(entity.NewFileName) && entity.Url != null)
                .Select(missing => mediaManager.CreateMediaEntity(missing.Url))
                .Where(entity => entity != null);

            // Example: out of three entities, one is on disk, one has an online URL and one has a
            // local URL. Offline, the method returns true at once. Online, the one online item is
            // downloaded, and the local one still makes the result true.
            var localMissing = mediaEntitiesToDownload.Where(entity => mediaManager.IsLocalUrl(entity.Url));
            var onlineMissing = mediaEntitiesToDownload.Where(entity => !mediaManager.IsLocalUrl(entity.Url));

            if (onlineMissing.Any() && !connectionHealthChecker.IsOnline)
            {
                // There are missing online media entities and we are offline, no media will be downloaded
                return true;
            }
            
            if (onlineMissing.Any())
            {
                var allDownloadsSucceeded = true;
                foreach (var media in onlineMissing)
                {
                    // Using &= keeps the loop going after a failure, so every online item is
                    // tried. Any result other than Failed counts as success.
                    allDownloadsSucceeded &= await mediaManager.DownloadMissingOnlineMediaAsync(
                            lorvinoDescriptor.Lid,
                            media) != DownloadMissingMediaResult.Failed;
                }

                if (!allDownloadsSucceeded)
                {
                    return true;
                }
            }

            // Local items cannot be fetched, so any that are absent make the import incomplete.
            return localMissing.Any();
        }

        public virtual async Task DownloadMissingFontsInBackground(string lorvinoXml)
        {
            if (connectionHealthChecker.IsOnline)
            {
                // When offline, or when parsing gives null, no fonts are requested.
                var pdom = await pdomServiceProvider.ConvertAndParseXmlAsync(lorvinoXml);

                if (pdom != null)
                {
                    fontUpdater.DownloadMissingFontsAsync(pdom.FontFileNames).Forget();
                }
            }
        }

        public virtual async Task DownloadYoutubeThumbnailsAsync(string lorvinoXml, Lid lid)
        {
            if (connectionHealthChecker.IsOnline)
            {
                var pdom = await pdomServiceProvider.ConvertAndParseXmlAsync(lorvinoXml);

                if (pdom != null)
                {
                    var youtubeVideoMediaAssets = pdom.MediaAssets.OfType<YouTubeVideoMediaAsset>();

                    foreach (var youtubeVideoMediaAsset in youtubeVideoMediaAssets)
                    {
                        // CreateMediaEntity sits outside the try, so an exception from it ends the
                        // loop and propagates. Only download errors are swallowed.
                        var mediaEntity =
                            mediaManager.CreateMediaEntity(youtubeVideoMediaAsset.OnlineThumbnailUrl);

                        try
                        {
                            await mediaManager.DownloadMediaAsync(lid, mediaEntity);
                        }
                        catch
                        {
                            // Ignored
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the XML and the Media folder into the store folder for the descriptor's Lid. Then
        /// it moves preview.png into the thumbnail cache. The result of that file move is ignored,
        /// so a package without a preview still returns true.
        /// </summary>
        public virtual bool MoveFolderToLorvinoStore(string rootPath, LorvinoDescriptor lorvinoDescriptor)
        {
            var destinationPath = userStoragePathProvider.GetLorvinoFilesRootPath(lorvinoDescriptor.Lid);
            if (!fileManager.MoveFolderContent(Path.Combine(rootPath, "lorvino"), destinationPath))
            {
                return false;
            }

            var newThumbnailFilePath = thumbnailImageCache.GetNewThumbnailCacheFilePath(lorvinoDescriptor.Lid);
            fileManager.MoveFile(Path.Combine(destinationPath, "preview.png"), newThumbnailFilePath);
            return true;
        }

        public virtual async Task<bool> SaveLorvinoXml(string rootPath, string lorvinoXmlContent, LorvinoDescriptor lorvinoDescriptor)
        {
            // The file is named after the Lid, for example "<lid>.xml", and placed under
            // rootPath/lorvino so that it moves with the media.
            return await fileManager.WriteTextFileAsync(
                Path.Combine(rootPath, "lorvino"),
                lorvinoDescriptor.Lid + ".xml",
                lorvinoXmlContent);
        }

        public virtual ConvertFromPezCompatibleResult LoadAndConvertLorvinoXml(string rootPath)
        {
            var fileName = Path.Combine(rootPath, PezConstants.LorvinoXmlPath);
            var xmlText = fileManager.ReadTextFile(fileName);
            var xmlConvertResult = lorvinoXmlProcessor.ConvertFromPezCompatibleXml(xmlText);

            // The source file is deleted only after conversion returns, so if conversion throws,
            // the file stays in rootPath.
            fileManager.DeleteFile(fileName);

            return xmlConvertResult;
        }

        public virtual LorvinoDescriptor LoadAndUpdateLorvinoDescriptor(
            string rootPath,
            ConvertFromPezCompatibleResult xmlConvertResult,
            string title,
            bool keepHashAndVersion = false)
        {
            var fileName = Path.Combine(rootPath, PezConstants.LorvinoDescriptorPath);
            var descriptorText = fileManager.ReadTextFile(fileName);
            // A missing or empty descriptor file gives a fresh descriptor instead of an error.
            var lorvinoDescriptor = !string.IsNullOrEmpty(descriptorText)
                ? serializationHelper.Deserialize<LorvinoDescriptor>(
                    descriptorText,
                    new PezJsonConverter())
                : new LorvinoDescriptor();

            // Each import gets a new unique Lid and the current user's identity, so importing the
            // same package twice produces two separate entries.
            lorvinoDescriptor.UpdateImportedLorvinoDescriptor(
                lorvinoStore.GenerateNewUniqueLid(),
                preferencesDataStorage.UserAccount.UserId,
                preferencesDataStorage.UserAccount.FirstName,
                preferencesDataStorage.UserAccount.LastName,
                xmlConvertResult.Hash,
                title,
                keepHashAndVersion);

            // The Oid from the XML is used only when there was no descriptor file. A deserialized
            // descriptor keeps whatever Oid the update call leaves on it.
            if (string.IsNullOrEmpty(descriptorText))
            {
                lorvinoDescriptor.Oid = xmlConvertResult.Oid;
            }
            
            fileManager.DeleteFile(fileName);

            return lorvinoDescriptor;
        }

        public virtual void UpdateAssetsName(string rootPath, ConvertFromPezCompatibleResult xmlConvertResult)
        {
            var assetsPath = Path.Combine(rootPath, PezConstants.AssetsFolderPath);
            
            foreach (var mediaEntity in xmlConvertResult.MediaEntities)
            {
                var moveResult = fileManager.MoveFile(
                    Path.Combine(assetsPath, mediaEntity.OriginalFileName),
                    Path.Combine(assetsPath, mediaEntity.NewFileName));

                // The alternate original name is tried only if moving the primary name fails. If
                // both fail, the entity stays unrenamed and later shows up as missing.
                if (!moveResult && !string.IsNullOrEmpty(mediaEntity.OriginalFileNameAlternate))
                {
                    fileManager.MoveFile(
                        Path.Combine(assetsPath, mediaEntity.OriginalFileNameAlternate),
                        Path.Combine(assetsPath, mediaEntity.NewFileName));
                }
            }

            // The whole assets folder is moved, including files that no media entity mentions.
            fileManager.MoveFolder(assetsPath, Path.Combine(rootPath, "lorvino", LorvinoMediaLibrary));
        }
    }
}
