using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// Keeps the media files of the presentations on this machine.
    /// </summary>
    [InheritedExport]
    public interface IMediaStore
    {
        /// <summary>
        /// The content of the presentation's copy of the media; null when it is not downloaded.
        /// </summary>
        byte[] LoadIfDownloadedMedia(Lid lid, MediaEntity mediaEntity);

        /// <summary>
        /// The names of the presentation's media files; null when they cannot be listed.
        /// </summary>
        IEnumerable<string> GetMediaFileNames(Lid lid);

        /// <summary>
        /// Keeps a copy of the presentation's media file in the cache shared by all presentations.
        /// </summary>
        void CacheMediaEntity(MediaEntity mediaEntity, Lid lid);

        /// <summary>
        /// The path of the media's copy in the shared cache.
        /// </summary>
        string GetCachedFilePath(MediaEntity mediaEntity);

        /// <summary>
        /// The folder of the presentation's media files.
        /// </summary>
        string GetMediaLibraryPath(Lid lid);

        /// <summary>
        /// The file of the media: in the styles' folder of the culture when one is given (a style's logo), else
        /// in the presentation's media library.
        /// </summary>
        string GetMediaEntityFilePath(Lid lid, MediaEntity mediaEntity, CultureInfo stylesCulture);

        /// <summary>
        /// Copies a file of this machine into the presentation's media; gives the copy's path, null when it failed.
        /// </summary>
        string AddLocalMediaFile(Lid lid, string filePath, MediaEntity mediaEntity);

        /// <summary>
        /// Saves the content as the presentation's copy of the media; gives the copy's path, null when it failed.
        /// </summary>
        Task<string> AddLocalMediaBytes(Lid lid, byte[] content, MediaEntity mediaEntity);
    }
}
