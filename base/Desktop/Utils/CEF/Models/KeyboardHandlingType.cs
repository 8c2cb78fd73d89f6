namespace JalleRio.Windows.Desktop.Utils.CEF.Models
{
    /// <summary>
    /// How the page asks the window to handle keys. The editors in this program never ask: their
    /// resource handlers send no change.
    /// </summary>
    public enum KeyboardHandlingType
    {
    }
}
