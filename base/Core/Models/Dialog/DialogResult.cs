namespace JalleRio.Windows.Core.Models.Dialog
{
    /// <summary>
    /// What a dialog ended with.
    /// </summary>
    public class DialogResult
    {
    }
}
