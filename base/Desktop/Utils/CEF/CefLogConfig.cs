using Xilium.CefGlue;

namespace JalleRio.Windows.Desktop.Utils.CEF
{
    /// <summary>
    /// How much the browser engine logs, and to which file.
    /// </summary>
    public class CefLogConfig
    {
        public CefLogConfig(CefLogSeverity logSeverity, string logFilePath)
        {
            this.LogSeverity = logSeverity;
            this.LogFilePath = logFilePath;
        }

        public CefLogSeverity LogSeverity { get; private set; }

        public string LogFilePath { get; private set; }
    }
}
