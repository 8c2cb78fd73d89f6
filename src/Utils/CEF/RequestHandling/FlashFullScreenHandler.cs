/*
 * Turns three fixed editor URLs into window actions: entering full screen, leaving it, and
 * focusing the editor. Each action is queued on the UI thread for the current presentation's
 * window. The request gets an empty response without waiting for the action.
 */
#region

using System.Threading.Tasks;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using JalleRio.Windows.Desktop.Utils.CEF.RequestHandling;
using Xilium.CefGlue;

#endregion

namespace Lorvino.Desktop.Utils.Cef.RequestHandling
{
    public class FlashFullScreenHandler : BaseResourceLoader, IFlashFullScreenHandler
    {
        #region Fileds

        private readonly IViewManager viewManager;

        #endregion

        #region Constructors

        public FlashFullScreenHandler(IViewManager viewManager)
        {
            this.viewManager = viewManager;
        }

        #endregion

        #region IResourceHandler implementation

        public override bool IsProcessingRequest(CefRequest request)
        {
            var url = request.Url;
            // Exact string comparison, so a query string, fragment or extra slash leaves the URL
            // unhandled.
            return url == @"https://lorvino.com/fullscreen/enter" || url == @"https://lorvino.com/fullscreen/leave" ||
                   url == @"https://lorvino.com/request/focus/on/flash";
        }

        public override Task<CefRequestResponse> ProcessRequestAsync(CefRequest request)
        {
            var url = request.Url;
            if (url == @"https://lorvino.com/fullscreen/enter")
            {
                // GetWindowId runs inside the queued lambda, so the id comes from
                // LorvinoDescriptor as it is when the UI thread runs the action.
                ExecuteOnUIThreadAsync(() => { viewManager.ShowLorvinoEditorWindowInFullScreen(GetWindowId()); });
                return GetEmptyResponseAsync();
            }
            if (url == @"https://lorvino.com/fullscreen/leave")
            {
                ExecuteOnUIThreadAsync(() => { viewManager.RestoreLorvinoEditorWindow(GetWindowId());});
                return GetEmptyResponseAsync();
            }

            if (url == @"https://lorvino.com/request/focus/on/flash")
            {
                ExecuteOnUIThreadAsync(() => { viewManager.FocusOnEditor(GetWindowId()); });
                return GetEmptyResponseAsync();
            }
            // Reached only for URLs that IsProcessingRequest rejects.
            return null;
        }

        private WindowId GetWindowId()
        {
            return WindowId.CreateLorvinoWindowId(LorvinoDescriptor.Lid);
        }

        #endregion
    }
}
