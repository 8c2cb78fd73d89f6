using System;
using System.Windows.Forms;

namespace JalleRio.Windows.Desktop.UserControls
{
    /// <summary>
    /// A web browser control that zooms each page it loads by the screen's scale, so pages keep their size on high-DPI screens.
    /// </summary>
    public class DpiAwareWebBrowser : WebBrowser
    {
        private const int OpticalZoomCommand = 63;
        private const int DoNotPromptUser = 2;

        protected override void OnDocumentCompleted(WebBrowserDocumentCompletedEventArgs e)
        {
            base.OnDocumentCompleted(e);

            int zoomPercent = this.DeviceDpi * 100 / 96;
            if (zoomPercent == 100)
            {
                return;
            }

            try
            {
                dynamic browser = this.ActiveXInstance;
                browser.ExecWB(OpticalZoomCommand, DoNotPromptUser, zoomPercent, IntPtr.Zero);
            }
            catch (Exception)
            {
                // A page that does not take the zoom is shown at its own size.
            }
        }
    }
}
