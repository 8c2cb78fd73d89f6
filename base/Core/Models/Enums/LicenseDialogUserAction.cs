namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// How the user ended the licence dialog.
    /// </summary>
    public enum LicenseDialogUserAction
    {
        Close,
        Default,
        ChangeLicenseTier
    }
}
