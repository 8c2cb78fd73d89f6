using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using Xilium.CefGlue;

namespace Lorvino.Desktop.Utils.Cef.RequestHandling.Follow
{
    /// <summary>
    /// Answers the request for the followed page's address with the page as it was downloaded and edited, and the
    /// page's calls to enter and leave full screen (the addresses JoinPresentationViewModel puts in its script) by
    /// turning the follow window to full screen and back.
    /// </summary>
    public class FlashFollowLorvinoLoader : BaseResourceLoader, IFlashFollowLorvinoLoader
    {
        private const string EnterFullScreenUrl = "https://presenter.example/fullscreen/enter";
        private const string LeaveFullScreenUrl = "https://presenter.example/fullscreen/leave";

        private readonly IViewManager viewManager;
        private FollowHtml followHtml;

        public FlashFollowLorvinoLoader(IViewManager viewManager)
        {
            this.viewManager = viewManager;
        }

        public void SetFollowHtml(FollowHtml followHtml)
        {
            this.followHtml = followHtml;
        }

        public override bool IsProcessingRequest(CefRequest request)
        {
            return this.followHtml != null && (request.Url == this.followHtml.Url || request.Url == EnterFullScreenUrl || request.Url == LeaveFullScreenUrl);
        }

        public override Task<CefRequestResponse> ProcessRequestAsync(CefRequest request)
        {
            WindowId windowId = WindowId.CreateFollowWindowId(this.followHtml);
            if (request.Url == EnterFullScreenUrl)
            {
                ExecuteOnUIThreadAsync(() => this.viewManager.ShowLorvinoEditorWindowInFullScreen(windowId));
                return GetEmptyResponseAsync();
            }

            if (request.Url == LeaveFullScreenUrl)
            {
                ExecuteOnUIThreadAsync(() => this.viewManager.RestoreLorvinoEditorWindow(windowId));
                return GetEmptyResponseAsync();
            }

            return Task.FromResult(this.followHtml.Content.ToResponse(new CefRequestResponseDetails { MimeType = "text/html" }));
        }
    }
}
