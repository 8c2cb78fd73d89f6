/*
 * Works out which image to show for a presentation. A missing descriptor or Lid gives null. A
 * preview held in the thumbnail cache comes next. Failing that, the descriptor's ThumbnailUrl is
 * used, but only when it parses as an absolute URI.
 */
using System;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Prefers the preview cached on this machine, which is newer than the online thumbnail.
    /// </summary>
    public class LorvinoThumbnailLoader : ILorvinoThumbnailLoader
    {
        private readonly IThumbnailImageCache thumbnailImageCache;

        public LorvinoThumbnailLoader(IThumbnailImageCache thumbnailImageCache)
        {
            this.thumbnailImageCache = thumbnailImageCache;
        }

        public Uri GetThumbnailUri(LorvinoDescriptor lorvinoDescriptor)
        {
            // The cache lookup takes the Lid, so a null descriptor or Lid returns before the cache
            // is asked.
            if (lorvinoDescriptor?.Lid == null)
            {
                return null;
            }

            var cachedThumbnail = this.thumbnailImageCache.GetLatestCachedPreviewThumbnail(lorvinoDescriptor.Lid);
            if (cachedThumbnail != null)
            {
                return cachedThumbnail;
            }

            Uri onlineThumbnail;
            // A relative, empty or null URL makes TryCreate return false, which yields null
            // instead of an exception.
            return Uri.TryCreate(lorvinoDescriptor.ThumbnailUrl, UriKind.Absolute, out onlineThumbnail) ? onlineThumbnail : null;
        }
    }
}
