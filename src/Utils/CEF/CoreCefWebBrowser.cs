/*
 * A Chromium browser control that turns off the base class's key handling and fullscreen handling.
 * It also limits the online pages that may open in a popup to a fixed set of exact URLs plus one
 * search prefix.
 */
using System.Collections.Generic;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Desktop.Utils.CEF;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using System.Windows;
using JalleRio.Windows.Common.Logging;
using JalleRio.Windows.Common.Utils;

namespace Lorvino.Desktop.Utils.Cef
{
    public class CoreCefWebBrowser : LorvinoCefWebBrowser
    {
        public CoreCefWebBrowser(
            ICefRequestHandler requestHandler,
            IDialogDisplayer dialogDisplayer,
            Xilium.CefGlue.CefContextMenuHandler cefContextMenuHandler,
            WindowId windowId) : base(
            requestHandler,
            dialogDisplayer,
            cefContextMenuHandler,
            windowId)
        {

        }

        private static readonly HashSet<string> allowedUrls = new HashSet<string> {
            "https://slides.example/support/article/creating/my-content/",
            "http://slides.example/learn/css-editor/",
            "http://slides.example/terms-of-use/",
            "http://slides.example/learn/keyboard-shortcuts/"
        };

        protected override bool HandleRawKeyDownEvent(System.Windows.Input.Key key,System.Windows.Input.ModifierKeys modifier)
        {
            // Every raw key-down is reported as not handled.
            return false;
        }

        protected override void HandleDebugRawKeyDownEvent(System.Windows.Input.Key key)
        {
        }

        /// <summary>
        /// Left empty, so fullscreen requests change nothing in this browser.
        /// </summary>
        public override void HandleFullscreen(bool fullscreen)
        {
        }

        public override bool HandleKeyDownEvent(
            System.Windows.Input.Key key,
            Xilium.CefGlue.CefEventFlags modifiers)
        {
            return false;
        }

        public override bool IsOnlineUrlAvailableForPopup(string url)
        {
            return allowedUrls.Contains(url) || url.StartsWith("https://slides.example/support/search/");
        }
    }
}
