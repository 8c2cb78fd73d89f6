using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using Xilium.CefGlue;

namespace Lorvino.Desktop.Utils.Cef.RequestHandling.Follow
{
    /// <summary>
    /// Answers the request for the followed page's address with the page as it was downloaded and edited.
    /// </summary>
    public class FlashFollowLorvinoLoader : BaseResourceLoader, IFlashFollowLorvinoLoader
    {
        private FollowHtml followHtml;

        public void SetFollowHtml(FollowHtml followHtml)
        {
            this.followHtml = followHtml;
        }

        public override bool IsProcessingRequest(CefRequest request)
        {
            return this.followHtml != null && request.Url == this.followHtml.Url;
        }

        public override Task<CefRequestResponse> ProcessRequestAsync(CefRequest request)
        {
            return Task.FromResult(this.followHtml.Content.ToResponse(new CefRequestResponseDetails { MimeType = "text/html" }));
        }
    }
}
