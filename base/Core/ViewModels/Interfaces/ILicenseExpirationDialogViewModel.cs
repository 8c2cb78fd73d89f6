using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The dialog shown when the user's licence has expired.
    /// </summary>
    [InheritedExport]
    public interface ILicenseExpirationDialogViewModel
    {
        /// <summary>
        /// The e-mail address of the account the dialog is about.
        /// </summary>
        string Email { get; set; }

        /// <summary>
        /// True when the account holds a licence for the other app only.
        /// </summary>
        bool HasOnlyOtherLicense { get; set; }

        Task ShowDialogAsync();
    }
}
