/*
 * Answers every request for a crossdomain.xml policy file. Two online-service hosts are downloaded
 * live, while the static host and any other host are read from embedded resources named after the
 * host. Anything still missing becomes one of two dummy policies. The chosen policy is returned as
 * raw bytes.
 */
#region

using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using Xilium.CefGlue;

#endregion

namespace Lorvino.Desktop.Utils.Cef.RequestHandling
{
    /// <summary>
    /// Loads crossdomain.xml when needed instead of using local ones.
    /// </summary>
    public class FlashCrossDomainXmlLoader : BaseResourceLoader, IFlashCrossDomainXmlLoader
    {
        #region Fields

        private static readonly string[] OnlineFeaturesRelatedUrls =
        {
            "search.lorvino.com/crossdomain.xml",
            "objectlibrary.lorvino.com/crossdomain.xml"
        };

        private readonly IEmbeddedResourceManager embeddedResourceManager;
        private readonly IBinaryDownloaderService binaryDownloaderService;

        #endregion

        #region Constructors

        public FlashCrossDomainXmlLoader(IEmbeddedResourceManager embeddedResourceManager,
            IBinaryDownloaderService binaryDownloaderService)
        {
            this.embeddedResourceManager = embeddedResourceManager;
            this.binaryDownloaderService = binaryDownloaderService;
        }

        #endregion

        #region IResourceHandler overrides

        public override bool IsProcessingRequest(CefRequest request)
        {
            // Matches any scheme, host and path ending in /crossdomain.xml, so ProcessRequestAsync
            // sees policy requests from every site.
            return request.Url.EndsWith("/crossdomain.xml");
        }

        public override async Task<CefRequestResponse> ProcessRequestAsync(CefRequest request)
        {
            var url = request.Url;

            byte[] xmlContentBytes = null;

            // EndsWith ignores the scheme, so http and https URLs for these hosts are both
            // downloaded.
            if (OnlineFeaturesRelatedUrls.Any(onlineUrl => url.EndsWith(onlineUrl)))
            {
                xmlContentBytes = await binaryDownloaderService.DownloadBytesAsync(url);
            }
            else if (url.EndsWith("static.lorvino.com/crossdomain.xml"))
            {
                xmlContentBytes = ReadEmbeddedResource("static.lorvino.com.xml");
            }
            else
            {
                var match = Regex.Match(url, @"https?:\/\/([^\/]+)\/crossdomain.xml");
                if (match.Success && match.Groups.Count > 1)
                {
                    xmlContentBytes = ReadEmbeddedResource(match.Groups[1].Value + ".xml");
                }
            }

            // A failed download or an unknown host falls back to a dummy policy, chosen by whether
            // the URL contains "lorvino.".
            if (xmlContentBytes == null)
            {
                // The text is checked anywhere in the URL, in the host or in the path.
                if (url.Contains("lorvino."))
                {
                    xmlContentBytes = ReadEmbeddedResource("dummy.xml");
                }
                else
                {
                    xmlContentBytes = ReadEmbeddedResource("dummy.external.xml");
                }
            }

            return xmlContentBytes.ToResponse();
        }

        #endregion

        #region Private and protected methods

        protected byte[] ReadEmbeddedResource(string path)
        {
            // Prefixes the resource namespace, so dummy.xml reads
            // Assets.Editor.flash.crossdomain.dummy.xml.
            return embeddedResourceManager.ReadResourceFile("Assets.Editor.flash.crossdomain." + path).ToByteArray();
        }

        #endregion
    }
}
