using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Utils;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Desktop.Utils.App
{
    /// <summary>
    /// Builds the objects that take arguments besides their dependencies, from the container.
    /// </summary>
    public abstract class ObjectFactory : IObjectFactory
    {
        private readonly IDependencyContainer container;

        protected ObjectFactory(IDependencyContainer container)
        {
            this.container = container;
        }

        /// <summary>
        /// The card of the presentation; its downloads stop when the program exits.
        /// </summary>
        public virtual ILorvinoCardViewModel CreateLorvinoCard(LorvinoDescriptor lorvinoDescriptor)
        {
            var cancellationCoordinatorForExit = Get<ILocalCancellationCoordinatorFactory>().GetLocalCancellationCoordinator(CancellationReason.ApplicationExit);

            return this.container.Get<ILorvinoCardViewModel, LorvinoDescriptor, ILocalCancellationCoordinator>(lorvinoDescriptor, cancellationCoordinatorForExit);
        }

        public virtual ILicenseExpirationDialogViewModel CreateLicenseExpirationDialogViewModel(UserAccount userAccount, bool hasOnlyOtherLicense)
        {
            var viewModel = Get<ILicenseExpirationDialogViewModel>();
            SetupLicenseExpirationDialogViewModel(viewModel, userAccount, hasOnlyOtherLicense);
            return viewModel;
        }

        public virtual ITermsOfUseViewModel CreateTermsOfUseViewModel()
        {
            return Get<ITermsOfUseViewModel>();
        }

        public virtual IUploadCommand CreateUploadCommand(LorvinoDescriptor lorvinoDescriptor, bool keepBothVersions)
        {
            return this.container.Get<IUploadCommand, LorvinoDescriptor, bool>(lorvinoDescriptor, keepBothVersions);
        }

        public virtual IDownloadCommand CreateDownloadCommand(LorvinoDescriptor lorvinoDescriptor)
        {
            return this.container.Get<IDownloadCommand, LorvinoDescriptor>(lorvinoDescriptor);
        }

        public virtual ICefEditorViewModel CreateEditorViewModel(LorvinoDescriptor lorvinoDescriptor)
        {
            var editorViewModel = Get<ICefEditorViewModel>();
            editorViewModel.LorvinoDescriptor = lorvinoDescriptor;
            return editorViewModel;
        }

        protected T Get<T>()
        {
            return this.container.Get<T>();
        }

        /// <summary>
        /// Gives the dialog the account it is about: its user name, which is the account's e-mail
        /// address, and whether it holds a licence for the other app only.
        /// </summary>
        protected virtual void SetupLicenseExpirationDialogViewModel(ILicenseExpirationDialogViewModel viewModel, UserAccount userAccount, bool hasOnlyOtherLicense)
        {
            viewModel.Email = userAccount.UserName;
            viewModel.HasOnlyOtherLicense = hasOnlyOtherLicense;
        }
    }
}
