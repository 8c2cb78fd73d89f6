using System.ComponentModel.Composition;

namespace JalleRio.Windows.Common.Interfaces.Media
{
    /// <summary>
    /// Gives the addresses of the thumbnails of online videos.
    /// </summary>
    [InheritedExport]
    public interface IVideoThumbnailUrlProvider
    {
        string GetYoutubeThumbnailUrl(string videoId);
    }
}
