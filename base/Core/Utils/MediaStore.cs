/*
 * Resolves and fills the file locations of media entities. Each library file is the presentation's
 * Media folder joined with the entity's FileName. GetMediaFileNames lists the bare names in that
 * folder, which MediaManager compares with FileName to decide whether to download.
 * AddLocalMediaFile and AddLocalMediaBytes return the written path, or null when the file manager
 * reports that the copy or write failed.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.IO;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Platform;

namespace JalleRio.Windows.Core.Utils
{
    /// <summary>
    /// Keeps each presentation's media in the "Media" folder of the presentation, one file per media entity
    /// named by its FileName, and copies shared between presentations in the user's cache.
    /// </summary>
    public abstract class MediaStore : IMediaStore
    {
        /// <summary>
        /// These two folder names differ only in case. "Media" sits under each presentation's
        /// files. "media" sits under the user's cache path.
        /// </summary>
        private const string MediaLibraryFolderName = "Media";
        private const string MediaCacheFolderName = "media";

        protected readonly IFileManager fileManager;
        protected readonly ICachedResourceLocator cachedResourceLocator;
        private readonly IUserStoragePathProvider userStoragePathProvider;

        protected MediaStore(IFileManager fileManager, ICachedResourceLocator cachedResourceLocator, IUserStoragePathProvider userStoragePathProvider)
        {
            this.fileManager = fileManager;
            this.cachedResourceLocator = cachedResourceLocator;
            this.userStoragePathProvider = userStoragePathProvider;
        }

        public string GetMediaLibraryPath(Lid lid)
        {
            return Path.Combine(this.userStoragePathProvider.GetLorvinoFilesRootPath(lid), MediaLibraryFolderName);
        }

        public string GetMediaEntityFilePath(Lid lid, MediaEntity mediaEntity, CultureInfo stylesCulture)
        {
            // A given culture switches the lookup from the presentation's library to that
            // culture's styles folder, using the same FileName.
            return stylesCulture == null
                ? this.GetLibraryFilePath(lid, mediaEntity)
                : Path.Combine(this.cachedResourceLocator.GetStylesFolderPath(stylesCulture), mediaEntity.FileName);
        }

        public byte[] LoadIfDownloadedMedia(Lid lid, MediaEntity mediaEntity)
        {
            // Reads only the library copy, never the cache or the styles folder.
            return this.fileManager.ReadAllBytes(this.GetLibraryFilePath(lid, mediaEntity));
        }

        public IEnumerable<string> GetMediaFileNames(Lid lid)
        {
            // ToList gathers the names once per call, so the Contains checks on the result don't
            // enumerate the folder again.
            return this.fileManager.GetFiles(this.GetMediaLibraryPath(lid), "*").Select(Path.GetFileName).ToList();
        }

        public void CacheMediaEntity(MediaEntity mediaEntity, Lid lid)
        {
            // Overwrite is on, so the current library copy replaces a cached file of the same
            // hashed name.
            this.fileManager.CopyFile(this.GetLibraryFilePath(lid, mediaEntity), this.GetCachedFilePath(mediaEntity), true);
        }

        public string GetCachedFilePath(MediaEntity mediaEntity)
        {
            return Path.Combine(this.userStoragePathProvider.GetCachePath(), MediaCacheFolderName, mediaEntity.FileName);
        }

        public string AddLocalMediaFile(Lid lid, string filePath, MediaEntity mediaEntity)
        {
            string libraryFilePath = this.GetLibraryFilePath(lid, mediaEntity);
            // Overwrite is on, so adding the same media again replaces the library file of the
            // same hashed name.
            return this.fileManager.CopyFile(filePath, libraryFilePath, true) ? libraryFilePath : null;
        }

        public async Task<string> AddLocalMediaBytes(Lid lid, byte[] content, MediaEntity mediaEntity)
        {
            string libraryFilePath = this.GetLibraryFilePath(lid, mediaEntity);
            return await this.fileManager.WriteFileAsync(libraryFilePath, content) ? libraryFilePath : null;
        }

        private string GetLibraryFilePath(Lid lid, MediaEntity mediaEntity)
        {
            return Path.Combine(this.GetMediaLibraryPath(lid), mediaEntity.FileName);
        }
    }
}
