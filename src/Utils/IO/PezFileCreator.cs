/*
 * Creates a .pez archive by adding, in order, the serialized descriptor, a preview image, the
 * document XML converted to a .pez-compatible form and each media file that XML references, then
 * saving the zip to the target path. CreatePezFile wraps this work and turns failures into
 * ExportFileCreationResult values: access denied, missing files, a known zip add failure and a
 * full disk each get a specific error, and any other exception is logged and reported as plain
 * failure. The Add methods are virtual, and each one writes into the zip passed to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using JalleRio.Windows.Common;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Common.Logging.Interfaces;
using Lorvino.Desktop.Interfaces.IO;

namespace Lorvino.Desktop.Utils.IO
{
    /// <summary>
    /// Builds a .pez archive holding the descriptor JSON, a preview image, the document XML and its
    /// media under the "lorvino" root.
    /// </summary>
    public class PezFileCreator : IPezFileCreator
    {
        private readonly ISerializationHelper serializationHelper;
        private readonly ILorvinoStore lorvinoStore;
        private readonly IThumbnailImageCache thumbnailImageCache;
        private readonly IMediaStore mediaStore;
        private readonly IMediaManager mediaManager;
        private readonly ICoreLorvinoXmlProcessor lorvinoXmlProcessor;
        private readonly ICompressionLibrary compressionLibrary;
        private readonly IEmbeddedResourceManager embeddedResourceManager;
        private readonly IStructuredLogging structuredLogging;
        private readonly IFileManager fileManager;
        private readonly Dictionary<string, string> zipEntryToFilePathMapping;

        public PezFileCreator(ISerializationHelper serializationHelper, ILorvinoStore lorvinoStore, IThumbnailImageCache thumbnailImageCache
            , IMediaStore mediaStore, IMediaManager mediaManager, ICoreLorvinoXmlProcessor lorvinoXmlProcessor, ICompressionLibrary compressionLibrary
            , IEmbeddedResourceManager embeddedResourceManager, IStructuredLogging structuredLogging, IFileManager fileManager)
        {
            this.serializationHelper = serializationHelper;
            this.lorvinoStore = lorvinoStore;
            this.thumbnailImageCache = thumbnailImageCache;
            this.mediaStore = mediaStore;
            this.mediaManager = mediaManager;
            this.lorvinoXmlProcessor = lorvinoXmlProcessor;
            this.compressionLibrary = compressionLibrary;
            this.embeddedResourceManager = embeddedResourceManager;
            this.structuredLogging = structuredLogging;
            this.fileManager = fileManager;
            zipEntryToFilePathMapping = new Dictionary<string, string>();
        }

        /// <summary>
        /// No exception leaves this method, because every handler ends in a returned result,
        /// including the final catch of Exception.
        /// </summary>
        public async Task<ExportFileCreationResult> CreatePezFile(LorvinoDescriptor lorvinoDescriptor, string pezFilePath, bool ignoreMissingContents)
        {
            try
            {
                return await TryCreatingPezFile(lorvinoDescriptor, pezFilePath, ignoreMissingContents);
            }
            catch (UnauthorizedAccessException)
            {
                return new ExportFileCreationResult(ExportFileCreationError.TargetFolderAccessViolation);
            }
            catch (FileNotFoundException)
            {
                return new ExportFileCreationResult(ExportFileCreationError.MissingAssets);
            }
            catch (System.ArgumentException e)
            {
                // The match is made on the message text, so only ArgumentExceptions carrying this
                // text count as missing assets; any other ArgumentException is logged and falls
                // through to the failure result.
                if (e.Message.Contains("Cannot add content to zipfile."))
                {
                    return new ExportFileCreationResult(ExportFileCreationError.MissingAssets);
                }
                structuredLogging.LogException(e);
            }
            catch (System.IO.IOException e)
            {
                // Only a full disk gets its own error; other IO errors are logged and reported as
                // plain failure.
                if (e.IsNoAvailableSpace())
                {
                    return new ExportFileCreationResult(ExportFileCreationError.NoSpaceOnDisk);
                }
                structuredLogging.LogException(e);
            }
            catch (System.Exception e)
            {
                structuredLogging.LogException(e);
            }
            // Reached only after a logged exception; it reports failure without naming one of the
            // specific errors above.
            return new ExportFileCreationResult(false);
        }

        private async Task<ExportFileCreationResult> TryCreatingPezFile(LorvinoDescriptor lorvinoDescriptor, string pezFilePath,
            bool ignoreMissingContents)
        {
            // The path is normalized with EnsureExtension before the zip is saved there.
            pezFilePath = pezFilePath.EnsureExtension(".pez");

            // The zip is disposed when the block exits, including when an add step throws before
            // Save.
            using (var zipFile = compressionLibrary.CreateZipFile(withFolderEntries: true))
            {
                AddLorvinoDescriptor(zipFile, lorvinoDescriptor);
                AddThumbnail(zipFile, lorvinoDescriptor);
                await AddLorvinoXmlAndAssets(zipFile, lorvinoDescriptor, ignoreMissingContents);

                zipFile.Save(pezFilePath);
                return new ExportFileCreationResult(true);
            }
        }

        public virtual void AddLorvinoDescriptor(IZipFile zipFile, LorvinoDescriptor lorvinoDescriptor)
        {
            // Serialized with PezJsonConverter and stored as UTF-8 at the descriptor path under
            // the root.
            var json = serializationHelper.Serialize(lorvinoDescriptor, new PezJsonConverter());
            zipFile.AddContent(PezConstants.LorvinoDescriptorPath, json, Encoding.UTF8);
        }

        public virtual void AddThumbnail(IZipFile zipFile, LorvinoDescriptor lorvinoDescriptor)
        {
            // When no cached thumbnail exists for this document, the embedded default preview is
            // used instead, so the archive gets a preview.png entry on both paths.
            var cachedThumbnailUri = thumbnailImageCache.GetLatestCachedPreviewThumbnail(lorvinoDescriptor.Lid);
            if (cachedThumbnailUri == null)
            {
                var defaultThumbnailBytes = embeddedResourceManager.ReadBinaryResourceFile("Assets.Export.PezDefaultPreview.png");
                zipFile.AddContent(PezConstants.ThumbnailPath, defaultThumbnailBytes);
            }
            else
            {
                zipFile.AddFile(PezConstants.ThumbnailPath, cachedThumbnailUri.LocalPath);
            }
        }

        public virtual async Task AddLorvinoXmlAndAssets(IZipFile zipFile, LorvinoDescriptor lorvinoDescriptor,
            bool ignoreMissingContents)
        {
            var lorvinoXmlContent = await lorvinoStore.GetLorvinoXmlContent(lorvinoDescriptor.Lid);
            // The converter returns both the rewritten XML and the media entities it references;
            // those entities decide which assets are added.
            var convertToPezCompatibleResult = lorvinoXmlProcessor.ConvertToPezCompatibleXml(lorvinoXmlContent);
            zipFile.AddContent(PezConstants.LorvinoXmlPath, convertToPezCompatibleResult.Xml, Encoding.UTF8);
            await AddAssets(zipFile, lorvinoDescriptor, convertToPezCompatibleResult.MediaEntities, ignoreMissingContents);
        }

        /// <summary>
        /// Adds each media file under lorvino\repo, named by its resource id, and downloads online
        /// media before checking whether the file is on disk.
        /// </summary>
        public virtual async Task AddAssets(IZipFile zipFile, LorvinoDescriptor lorvinoDescriptor, UploadMediaEntity[] mediaEntities,
            bool ignoreMissingContents)
        {
            // Comparison ignores case, so entities whose entry paths differ only in case are added
            // once, and the first one wins.
            var alreadyAdded = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);

            var mediaFilePath = mediaStore.GetMediaLibraryPath(lorvinoDescriptor.Lid);
            foreach (var mediaEntity in mediaEntities)
            {
                string assetPath = Path.Combine(mediaFilePath, mediaEntity.FileName);
                var extension = Path.GetExtension(mediaEntity.FileName);
                // The entry keeps the resource id if it already ends in the file's extension and
                // otherwise gets that extension appended: id abc with file clip.mp4 gives abc.mp4,
                // while id abc.MP4 stays abc.MP4.
                var fileResourceId = string.Equals(extension, Path.GetExtension(mediaEntity.ResourceId), System.StringComparison.OrdinalIgnoreCase)
                    ? mediaEntity.ResourceId
                    : mediaEntity.ResourceId + extension;

                var zipEntryPath = Path.Combine(PezConstants.AssetsFolderPath, fileResourceId);
                if (alreadyAdded.Contains(zipEntryPath))
                {
                    continue;
                }
                
                // Duplicates are skipped before this call; the download runs before the existence
                // check so that online media not yet on disk can be fetched.
                await mediaManager.DownloadMissingOnlineMediaAsync(lorvinoDescriptor.Lid, mediaEntity);
                
                // Missing files are skipped only when ignoreMissingContents is set; otherwise the
                // path is passed to AddFile as is.
                if (ignoreMissingContents && !fileManager.FileExists(assetPath))
                {
                    continue;
                }

                zipFile.AddFile(zipEntryPath, assetPath);
                // Recorded only after the add, so a skipped missing file does not block a later
                // entity that has the same entry path.
                alreadyAdded.Add(zipEntryPath);
            }
        }
    }
}
