using System.ComponentModel.Composition;

namespace JalleRio.Windows.Common.Interfaces
{
    /// <summary>
    /// Rewrites the media URLs of presentations to the hosts they are loaded from.
    /// </summary>
    [InheritedExport]
    public interface IUrlRewriter
    {
        string RewriteToCloudFrontUrl(string url);

        string UniformS3Url(string url);
    }
}
