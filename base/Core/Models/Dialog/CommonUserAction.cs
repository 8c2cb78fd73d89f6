namespace JalleRio.Windows.Core.Models.Dialog
{
    /// <summary>
    /// How the user ended a common dialog.
    /// </summary>
    public enum CommonUserAction
    {
        Ok,
        Cancel,
        DefaultButton,
        FallbackButton
    }
}
