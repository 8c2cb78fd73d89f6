using JalleRio.Windows.Common.Interfaces.Media;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// The editor's media uploads need no help of their own here.
    /// </summary>
    public class MediaUploadUtility : IMediaUploadUtility
    {
    }
}
