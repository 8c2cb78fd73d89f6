using JalleRio.Windows.Common.Interfaces.Media;

namespace JalleRio.Windows.Core.Utils
{
    /// <summary>
    /// The first thumbnail of a YouTube video, on YouTube's image host.
    /// </summary>
    public class VideoThumbnailUrlProvider : IVideoThumbnailUrlProvider
    {
        public const string YoutubeThumbnailHost = "img.youtube.com";

        public string GetYoutubeThumbnailUrl(string videoId)
        {
            return string.Format("https://{0}/vi/{1}/0.jpg", YoutubeThumbnailHost, videoId);
        }
    }
}
