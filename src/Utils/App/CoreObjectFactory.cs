/*
 * Creates view models through the dependency container and fills in the data each one needs after
 * resolution. A Lorvino card is resolved with its descriptor and its own freshly obtained
 * cancellation coordinator. The license-expiration dialog gets the base setup and is then marked
 * as needing migration according to the migration manager.
 */
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Interfaces.Migration;
using Lorvino.Desktop.ViewModels.Interfaces;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Desktop.Utils.App;

namespace Lorvino.Desktop.Utils.App
{
    public class CoreObjectFactory : ObjectFactory, ICoreObjectFactory
    {
        private readonly IDependencyContainer container;
        private readonly ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory;


        public CoreObjectFactory(
            IDependencyContainer container,
            ILocalCancellationCoordinatorFactory localCancellationCoordinatorFactory)
            : base(container)
        {
            this.container = container;
            this.localCancellationCoordinatorFactory = localCancellationCoordinatorFactory;
        }


        public IFollowViewModel CreateFollowVM(FollowHtml followHtml)
        {
            // The view model is resolved first and then given its FollowHtml, so it must not need
            // FollowHtml while it is being constructed.
            var followVM = Get<IFollowViewModel>();

            followVM.FollowHtml = followHtml;

            return followVM;
        }

        public override ILorvinoCardViewModel CreateLorvinoCard(LorvinoDescriptor lorvinoDescriptor)
        {
            // A coordinator is requested for every card with the DownloadToPrezcon reason and
            // passed, with the descriptor, as constructor arguments to the resolved card.
            var localCancellationCoordinator = localCancellationCoordinatorFactory.GetLocalCancellationCoordinator(
                JalleRio.Windows.Core.Utils.CancellationReason.DownloadToPrezcon);

            return container.Get<ILorvinoCardViewModel, LorvinoDescriptor, ILocalCancellationCoordinator>(lorvinoDescriptor, localCancellationCoordinator);
        }

        public override ILicenseExpirationDialogViewModel CreateLicenseExpirationDialogViewModel(UserAccount userAccount, bool hasOnlyOtherLicense)
        {
            // Resolves the Core-specific interface so that IsMigrationNeeded, which the base
            // interface lacks, can be set after the base setup. The migration manager is looked up
            // on each call rather than held in a field.
            var viewModel = container.Get<ICoreLicenseExpirationDialogViewModel>();
            SetupLicenseExpirationDialogViewModel(viewModel, userAccount, hasOnlyOtherLicense);
            viewModel.IsMigrationNeeded = container.Get<ILorvinoMigrationManager>().IsMigrationNeeded(userAccount);
            return viewModel;
        }
    }
}
