/*
 * Serves browser resource requests for the follow view by chaining three handlers in a fixed
 * order: the follow loader, the interop service handler and the request forwarder. A request is
 * filtered when any of the three claims it. Clones share the same three collaborator instances, so
 * state set through SetFollowHtml on the loader is seen by every clone. Several interface members
 * are empty or return empty observables.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using Xilium.CefGlue;

namespace Lorvino.Desktop.Utils.Cef.RequestHandling.Follow
{
    public class FlashFollowResourceHandler : BaseCefResourceHandler, IFlashFollowResourceHandler
    {
        private readonly IFlashFollowLorvinoLoader followLorvinoLoader;
        private readonly IFlashInteropServiceHandler interopServiceHandler;
        private readonly IFlashFollowRequestForwarder followRequestForwarder;

        public FlashFollowResourceHandler(IFlashFollowLorvinoLoader followLorvinoLoader, IFlashInteropServiceHandler interopServiceHandler,
            IFlashFollowRequestForwarder followRequestForwarder)
        {
            this.followLorvinoLoader = followLorvinoLoader;
            this.interopServiceHandler = interopServiceHandler;
            this.followRequestForwarder = followRequestForwarder;
        }

        /// <summary>
        /// The array is rebuilt on each access, but its order is fixed, and IsFilteringRequest
        /// tests handlers in this order.
        /// </summary>
        protected override IResourceHandler[] OrderedResourceHandlers => new IResourceHandler[] { followLorvinoLoader, interopServiceHandler, followRequestForwarder };

        /// <summary>
        /// Both observables complete at once without values, so subscribers never receive keyboard
        /// or file-dialog requests from this handler.
        /// </summary>
        public IObservable<KeyboardHandlingType> KeyboardHandlingChangeRequested { get; } = Observable.Empty<KeyboardHandlingType>();
        public IObservable<FileDialogInformation> FileDialogRequested => Observable.Empty<FileDialogInformation>();

        /// <summary>
        /// These three setters have empty bodies, so calls through the interface change nothing for
        /// this handler.
        /// </summary>
        public void SetFullScreenAsDefaultDisplayMode()
        {
        }

        public void SetLorvinoDescriptor(LorvinoDescriptor lorvinoDescriptor)
        {
        }

        public void SetOpeningMode(LorvinoOpeningMode openingMode)
        {
        }

        public bool IsFilteringRequest(CefRequest request)
        {
            foreach (var handler in OrderedResourceHandlers)
            {
                // Returns at the first handler that claims the request, so later handlers are not
                // asked.
                if (handler.IsProcessingRequest(request)) return true;
            }

            return false;
        }

        /// <summary>
        /// The collaborators are reused rather than copied, so a clone keeps the FollowHtml already
        /// given to the loader.
        /// </summary>
        public CefResourceHandler Clone() =>
            new FlashFollowResourceHandler(followLorvinoLoader,interopServiceHandler, followRequestForwarder);

        public void SetFollowHtml(FollowHtml followHtml)
        {
            followLorvinoLoader.SetFollowHtml(followHtml);
        }

        /// <summary>
        /// The explicit interface members expose the base class's IsProcessing and
        /// SignalDisposeRequested under the ICefResourceHandler interface.
        /// </summary>
        bool ICefResourceHandler.IsProcessing => IsProcessing;

        void ICefResourceHandler.SignalDisposeRequested()
        {
            SignalDisposeRequested();
        }
    }
}
