using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Windows.Input;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Platform;
using JalleRio.Windows.Desktop.Utils.CEF.Interfaces;
using JalleRio.Windows.Desktop.Utils.CEF.Models;
using Xilium.CefGlue;
using InputModifiers = System.Windows.Input.ModifierKeys;

namespace JalleRio.Windows.Desktop.Utils.CEF
{
    /// <summary>
    /// The control showing the editor's page. It runs the scripts it is given in the page, shows the
    /// file dialogs the page asks for, and lets the key hooks handle the keys pressed in it.
    /// </summary>
    public class LorvinoCefWebBrowser : Control
    {
        private readonly CefBrowser browser = new CefBrowser();
        private readonly IDisposable fileDialogSubscription;
        private bool isFullscreen;

        public LorvinoCefWebBrowser(ICefRequestHandler requestHandler, IDialogDisplayer dialogDisplayer, CefContextMenuHandler cefContextMenuHandler, WindowId windowId)
        {
            this.fileDialogSubscription = requestHandler.FileDialogRequested.Subscribe(information =>
            {
                if (this.IsHandleCreated)
                {
                    this.BeginInvoke(new Action(() => this.ShowFileDialog(information)));
                }
                else
                {
                    information.SelectedFilesStream.OnNext(new string[0]);
                    information.SelectedFilesStream.OnCompleted();
                }
            });
        }

        /// <summary>
        /// The address the browser loads when it is created.
        /// </summary>
        [DefaultValue(null)]
        public string StartUrl { get; set; }

        public void ExecuteJavascript(string code)
        {
            this.browser.GetMainFrame().ExecuteJavaScript(code, string.Empty, 0);
        }

        /// <summary>
        /// Whether the page may open the URL in a window of its own.
        /// </summary>
        public virtual bool IsOnlineUrlAvailableForPopup(string url)
        {
            return false;
        }

        public virtual void HandleFullscreen(bool fullscreen)
        {
            this.isFullscreen = fullscreen;
        }

        /// <summary>
        /// Escape leaves full screen.
        /// </summary>
        public virtual bool HandleKeyDownEvent(Key key, CefEventFlags modifiers)
        {
            if (key == Key.Escape && this.isFullscreen)
            {
                this.HandleFullscreen(false);
                return true;
            }

            return false;
        }

        /// <summary>
        /// True for a key the page must not get: the keys that would navigate away from the editor.
        /// </summary>
        protected virtual bool HandleRawKeyDownEvent(Key key, InputModifiers modifier)
        {
            return key == Key.BrowserBack || key == Key.BrowserForward || (modifier == InputModifiers.Alt && (key == Key.Left || key == Key.Right));
        }

        /// <summary>
        /// With a debugger attached, F5 reloads the page.
        /// </summary>
        protected virtual void HandleDebugRawKeyDownEvent(Key key)
        {
            if (key == Key.F5)
            {
                this.ExecuteJavascript("location.reload();");
            }
        }

        protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            Key key = KeyInterop.KeyFromVirtualKey((int)e.KeyCode);
            InputModifiers modifiers = (e.Shift ? InputModifiers.Shift : 0) | (e.Control ? InputModifiers.Control : 0) | (e.Alt ? InputModifiers.Alt : 0);
            CefEventFlags flags = (e.Shift ? CefEventFlags.ShiftDown : 0) | (e.Control ? CefEventFlags.ControlDown : 0) | (e.Alt ? CefEventFlags.AltDown : 0);

            if (Debugger.IsAttached)
            {
                this.HandleDebugRawKeyDownEvent(key);
            }

            e.Handled = this.HandleRawKeyDownEvent(key, modifiers) || this.HandleKeyDownEvent(key, flags);
            base.OnKeyDown(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.fileDialogSubscription.Dispose();
            }

            base.Dispose(disposing);
        }

        private void ShowFileDialog(FileDialogInformation information)
        {
            using (var dialog = new OpenFileDialog { Filter = information.Filter, Multiselect = information.IsMultipleSelectionEnabled })
            {
                information.SelectedFilesStream.OnNext(dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileNames : new string[0]);
                information.SelectedFilesStream.OnCompleted();
            }
        }
    }
}
