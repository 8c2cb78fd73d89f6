// Stand-in for Xilium.CefGlue (the Chromium Embedded Framework binding): no rendering, plain managed objects.
namespace Xilium.CefGlue
{
    /// <summary>
    /// The application's hooks into the engine's start-up.
    /// </summary>
    public abstract class CefApp
    {
        /// <summary>
        /// Called before the engine reads its command line; processType is empty for the browser process.
        /// </summary>
        protected virtual void OnBeforeCommandLineProcessing(string processType, CefCommandLine commandLine)
        {
        }

        internal void BeforeCommandLineProcessing(string processType, CefCommandLine commandLine)
        {
            this.OnBeforeCommandLineProcessing(processType, commandLine);
        }
    }
}
