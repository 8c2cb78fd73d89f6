/*
 * Request handler of the follow view: the resource handler it takes is given to the base class and
 * also kept, so that SetFollowHtml can pass the followed page's HTML straight on to it.
 */
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;

namespace Lorvino.Desktop.Utils.Cef.RequestHandling.Follow
{
    public class FlashFollowRequestHandler : BaseCefRequestHandler, IFlashFollowCefRequestHandler
    {
        private readonly IFlashFollowResourceHandler followResourceHandler;

        public FlashFollowRequestHandler(IFlashFollowResourceHandler followResourceHandler)
            : base(followResourceHandler)
        {
            this.followResourceHandler = followResourceHandler;
        }

        public void SetFollowHtml(FollowHtml followHtml)
        {
            this.followResourceHandler.SetFollowHtml(followHtml);
        }
    }
}
