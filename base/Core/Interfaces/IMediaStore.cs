using System.Collections.Generic;
using System.ComponentModel.Composition;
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
    }
}
