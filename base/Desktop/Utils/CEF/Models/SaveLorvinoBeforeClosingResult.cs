namespace JalleRio.Windows.Desktop.Utils.CEF.Models
{
    /// <summary>
    /// How the save the editor's page made before closing ended.
    /// </summary>
    public enum SaveLorvinoBeforeClosingResult
    {
        Completed,
        Cancelled,
        Failed
    }
}
