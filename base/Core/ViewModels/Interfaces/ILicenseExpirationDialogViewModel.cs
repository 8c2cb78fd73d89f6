namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The dialog shown when the user's licence has expired.
    /// </summary>
    public interface ILicenseExpirationDialogViewModel
    {
    }
}
