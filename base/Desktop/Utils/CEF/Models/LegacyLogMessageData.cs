namespace JalleRio.Windows.Desktop.Utils.CEF.Models
{
    /// <summary>
    /// One log message sent by the editor page.
    /// </summary>
    public class LegacyLogMessageData
    {
    }
}
