using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// Creates the objects that take arguments besides their dependencies.
    /// </summary>
    [InheritedExport]
    public interface IObjectFactory
    {
        ILorvinoCardViewModel CreateLorvinoCard(LorvinoDescriptor lorvinoDescriptor);

        /// <summary>
        /// The licence dialog for the account; hasOnlyOtherLicense tells that the account holds a licence for the other app only.
        /// </summary>
        ILicenseExpirationDialogViewModel CreateLicenseExpirationDialogViewModel(UserAccount userAccount, bool hasOnlyOtherLicense);

        ITermsOfUseViewModel CreateTermsOfUseViewModel();

        /// <summary>
        /// The upload of this machine's version; keepBothVersions uploads it even over a newer online version.
        /// </summary>
        IUploadCommand CreateUploadCommand(LorvinoDescriptor lorvinoDescriptor, bool keepBothVersions);

        IDownloadCommand CreateDownloadCommand(LorvinoDescriptor lorvinoDescriptor);

        /// <summary>
        /// A new editor for the presentation.
        /// </summary>
        ICefEditorViewModel CreateEditorViewModel(LorvinoDescriptor lorvinoDescriptor);
    }
}
