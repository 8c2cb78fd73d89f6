using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF
{
    /// <summary>
    /// The CefApp a WPF program starts the browser engine with.
    /// </summary>
    public class WpfCefApp : CefApp
    {
        protected override void OnBeforeCommandLineProcessing(string processType, CefCommandLine commandLine)
        {
            // The browser process (empty process type) draws into WPF's window, which composes without the
            // engine's GPU compositing.
            if (string.IsNullOrEmpty(processType))
            {
                commandLine.AppendSwitch("disable-gpu");
                commandLine.AppendSwitch("disable-gpu-compositing");
            }
        }
    }
}
