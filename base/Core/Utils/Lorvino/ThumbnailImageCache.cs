/*
 * Writes, finds and deletes each presentation's preview images through the file manager. A new
 * preview's name comes from the current UTC ticks, zero-padded to 19 digits, so ordinal name order
 * matches time order. GetPreviewFiles relies on that order, so the newest preview is always the
 * last name. SavePreviewThumbnailAsync lists the older previews before writing and deletes them
 * only after the new image is written.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Lorvino;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Keeps the previews of each presentation in a folder of its own under the user's cache
    /// folder, as preview_TICKS.png files; the one with the highest ticks is the newest.
    /// </summary>
    public class ThumbnailImageCache : IThumbnailImageCache
    {
        private const string ThumbnailsFolderName = "Thumbnails";
        private const string PreviewFilePrefix = "preview_";
        private const string PreviewFileExtension = ".png";
        private const string ThumbnailsPostDataFileName = "thumbnails.postdata";

        private readonly IFileManager fileManager;
        private readonly IUserStoragePathProvider userStoragePathProvider;

        public ThumbnailImageCache(IFileManager fileManager, IUserStoragePathProvider userStoragePathProvider)
        {
            this.fileManager = fileManager;
            this.userStoragePathProvider = userStoragePathProvider;
        }

        public string GetNewThumbnailCacheFilePath(Lid lid)
        {
            var ticks = DateTime.UtcNow.Ticks;
            string path;
            do
            {
                // D19 pads to the full width of a positive long, so every name has the same
                // length. For example, 638000000000000000 becomes 0638000000000000000.
                path = Path.Combine(GetThumbnailFolder(lid), PreviewFilePrefix + ticks.ToString("D19", CultureInfo.InvariantCulture) + PreviewFileExtension);
                // On a name collision the ticks are raised by one and the check runs again. This
                // gives a fresh name even within one tick. The path counts as taken only once a
                // file exists there.
                ticks++;
            }
            while (this.fileManager.FileExists(path));

            return path;
        }

        public Uri GetLatestCachedPreviewThumbnail(Lid lid)
        {
            var latestPreview = GetPreviewFiles(lid).LastOrDefault();
            return latestPreview != null ? new Uri(latestPreview) : null;
        }

        public async Task<Uri> SavePreviewThumbnailAsync(Lid lid, byte[] imageBytes)
        {
            // The list is taken before the new path is made, so the new file is never among the
            // files deleted below.
            var olderPreviews = GetPreviewFiles(lid);
            var path = GetNewThumbnailCacheFilePath(lid);
            // When the write fails, no older preview is deleted and null is returned. The previous
            // preview stays the latest one.
            if (!await this.fileManager.WriteFileAsync(path, imageBytes))
            {
                return null;
            }

            foreach (var olderPreview in olderPreviews)
            {
                this.fileManager.DeleteFile(olderPreview);
            }

            return new Uri(path);
        }

        public Task<bool> SaveThumbnailsPostDataAsync(Lid lid, byte[] postDataContent)
        {
            return this.fileManager.WriteFileAsync(Path.Combine(GetThumbnailFolder(lid), ThumbnailsPostDataFileName), postDataContent);
        }

        public bool RemoveThumbnails(Lid lid)
        {
            return this.fileManager.DeleteFolder(GetThumbnailFolder(lid), true);
        }

        private string GetThumbnailFolder(Lid lid)
        {
            // The Lid's Value becomes a folder under the cache's Thumbnails folder.
            // RemoveThumbnails deletes that whole folder, including the postdata file.
            return Path.Combine(this.userStoragePathProvider.GetCachePath(), ThumbnailsFolderName, lid.Value);
        }

        /// <summary>
        /// Oldest first.
        /// </summary>
        private string[] GetPreviewFiles(Lid lid)
        {
            // An ordinal sort of file names is enough here because all names share the same
            // prefix, digit width and extension.
            return this.fileManager.GetFiles(GetThumbnailFolder(lid), PreviewFilePrefix + "*" + PreviewFileExtension)
                                   .OrderBy(file => Path.GetFileName(file), StringComparer.Ordinal)
                                   .ToArray();
        }
    }
}
