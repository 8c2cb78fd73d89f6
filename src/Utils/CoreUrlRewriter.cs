/*
 * Both URL rewrites return the input unchanged, null included, so callers keep the original
 * address.
 */
using JalleRio.Windows.Common.Interfaces;

namespace Lorvino.Desktop.Utils
{
    public class CoreUrlRewriter : IUrlRewriter
    {
        public string RewriteToCloudFrontUrl(string url)
        {
            return url;
        }

        public string UniformS3Url(string url)
        {
            return url;
        }
    }
}
