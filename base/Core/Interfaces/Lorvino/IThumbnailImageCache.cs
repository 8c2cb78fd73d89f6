using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// Keeps the preview images of the presentations on this machine. Each new preview gets a file
    /// of its own, so a shown image never changes under its address.
    /// </summary>
    [InheritedExport]
    public interface IThumbnailImageCache
    {
        /// <summary>
        /// A path no preview of the presentation has used yet; the newest such file is the preview.
        /// </summary>
        string GetNewThumbnailCacheFilePath(Lid lid);

        /// <summary>
        /// The file of the newest preview of the presentation; null when it has none.
        /// </summary>
        Uri GetLatestCachedPreviewThumbnail(Lid lid);

        /// <summary>
        /// Stores the image as the newest preview and drops the older ones; null when it could not
        /// be written.
        /// </summary>
        Task<Uri> SavePreviewThumbnailAsync(Lid lid, byte[] imageBytes);

        /// <summary>
        /// Keeps the thumbnails the editor posted, as posted, until they are uploaded.
        /// </summary>
        Task<bool> SaveThumbnailsPostDataAsync(Lid lid, byte[] postDataContent);

        /// <summary>
        /// Deletes every preview and posted thumbnail of the presentation.
        /// </summary>
        bool RemoveThumbnails(Lid lid);
    }
}
