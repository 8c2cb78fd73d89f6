/*
 * Takes the GET requests whose URL the validator counts as the online service's, and answers them
 * with the bytes downloaded from that same URL. Only the URL is used: the headers and body of the
 * page's request are not passed on.
 */
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling
{
    /// <summary>
    /// Answers the followed page's GET requests to the online service with what the service downloads.
    /// </summary>
    public class FlashFollowRequestForwarder : BaseResourceLoader, IFlashFollowRequestForwarder
    {
        private readonly IUrlValidator urlValidator;
        private readonly IBinaryDownloaderService binaryDownloaderService;

        public FlashFollowRequestForwarder(IUrlValidator urlValidator, IBinaryDownloaderService binaryDownloaderService)
        {
            this.urlValidator = urlValidator;
            this.binaryDownloaderService = binaryDownloaderService;
        }

        public override bool IsProcessingRequest(CefRequest request)
        {
            // Requests with any other method, or to another URL, are left to the other loaders.
            return request.Method == "GET" && this.urlValidator.IsLorvinoUrl(request.Url);
        }

        public override async Task<CefRequestResponse> ProcessRequestAsync(CefRequest request)
        {
            byte[] data = await this.binaryDownloaderService.DownloadBytesAsync(request.Url);
            // When the download gives no bytes, the response is null, which the resource handler
            // answers as not found.
            return data == null ? null : new CefRequestResponse(data);
        }
    }
}
