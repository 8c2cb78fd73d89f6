/*
 * Extends the license expiration dialog view model with a settable flag for whether migration is
 * needed.
 */
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace Lorvino.Desktop.ViewModels.Interfaces
{
    public interface ICoreLicenseExpirationDialogViewModel : ILicenseExpirationDialogViewModel
    {
        bool IsMigrationNeeded { get; set; }
    }
}
