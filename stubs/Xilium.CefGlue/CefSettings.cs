// Stand-in for Xilium.CefGlue (the Chromium Embedded Framework binding): no rendering, plain managed objects.
namespace Xilium.CefGlue
{
    /// <summary>
    /// The settings the engine is initialized with.
    /// </summary>
    public sealed class CefSettings
    {
        public bool SingleProcess { get; set; }

        public bool MultiThreadedMessageLoop { get; set; }

        public string BrowserSubprocessPath { get; set; }

        public CefLogSeverity LogSeverity { get; set; }

        public string LogFile { get; set; }

        public string CachePath { get; set; }
    }
}
