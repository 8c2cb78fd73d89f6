/*
 * Extends the shared home-screen view model with a join-presentation page, a feedback action, and
 * sidebar toggling when an already selected synced or local node is chosen again. The join view
 * model is registered in the inherited page map at construction and activated on demand.
 * Property-change notices for the join and synced-node flags are raised after activation and
 * filter changes, so bindings re-read them.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Core.ViewModels.RecentLorvinoList.Filter.Enum;
using JalleRio.Windows.Core.Models.Dialog;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.ViewModels.Interfaces;

namespace Lorvino.Desktop.ViewModels
{
    [Export("IHomeViewModel")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CoreHomeViewModel : HomeViewModel
    {
        private readonly ICoreDialogDisplayer dialogDisplayer;
        private readonly IJoinPresentationViewModel joinPresentationViewModel;

        public CoreHomeViewModel(IDefaultContentViewModel defaultContentViewModel, IUserAuthenticator userAuthenticator, IConnectionHealthChecker connectionHealthChecker,
                                  IStructuredLogging structuredLogging, IUriNavigator uriNavigator, ILorvinoStore lorvinoStore, ILorvinoDescriptorSyncManager lorvinoDescriptorSyncManager, ILorvinoFilterProvider lorvinoFilterProvider, ISearchTextProvider searchTextProvider, ILorvinoFilterListViewModel lorvinoFiterListViewModel,
                                  ICoreDialogDisplayer dialogDisplayer, ISettingsViewModel settingsViewModel, IPreferencesDataStorage preferencesDataStorage, IJoinPresentationViewModel joinPresentationViewModel, ISyncManager syncManager,
                                  IProductCapabilities productCapabilities)
            : base(defaultContentViewModel, userAuthenticator, structuredLogging, uriNavigator, lorvinoStore, lorvinoDescriptorSyncManager, lorvinoFilterProvider, searchTextProvider, lorvinoFiterListViewModel, settingsViewModel, preferencesDataStorage, syncManager, productCapabilities)
        {
            this.dialogDisplayer = dialogDisplayer;
            this.joinPresentationViewModel = joinPresentationViewModel;
            // Registers the join view model under JoinPresentationPage in the inherited viewModels
            // map, so ActivateViewModel and the page lookup can reach it.
            viewModels[HomePages.JoinPresentationPage] = joinPresentationViewModel;
        }

        /// <summary>
        /// Narrows the base value: the synced node counts as selected only while no filter is
        /// selected or the sidebar is closed. With the base value true, a selected filter and an
        /// open sidebar, the result is false.
        /// </summary>
        public override bool IsSyncedPrezisNodeSelected => base.IsSyncedPrezisNodeSelected && (Filters.SelectedFilter == null || IsSidebarOpen == false);
        
        /// <summary>
        /// True only while the active item is the same instance as the injected join view model.
        /// </summary>
        public override bool IsJoinPresentationSelected => ActiveItem == joinPresentationViewModel;
        
        public override bool IsFeedbackVisible => true;

        public void ShowJoinPresentation()
        {
            ActivateViewModel(joinPresentationViewModel);
        }

        protected override void NotifyActivatedViewModelChanged()
        {
            base.NotifyActivatedViewModelChanged();
            // IsJoinPresentationSelected depends on ActiveItem, so its change notice is raised
            // each time the activated view model changes.
            NotifyOfPropertyChange(() => IsJoinPresentationSelected);
        }

        public async Task GiveFeedbackAsync()
        {
            await dialogDisplayer.ShowFeedbackDialogAsync();
        }

        public override void SyncedPrezisSelected()
        {
            // Choosing the synced node while it already counts as selected toggles the sidebar
            // instead of running the base selection; LocalPrezisSelected follows the same rule.
            if (IsSyncedPrezisNodeSelected)
            {
                ToggleSidebar();
            }
            else
            {
                base.SyncedPrezisSelected();
            }
        }

        public override void LocalPrezisSelected()
        {
            if (IsLocalPrezisNodeSelected)
            {
                ToggleSidebar();
            }
            else
            {
                base.LocalPrezisSelected();
            }
        }

        protected override void HandleSelectedFilterChanged(ILorvinoFilterViewModel filter)
        {
            base.HandleSelectedFilterChanged(filter);
            // IsSyncedPrezisNodeSelected reads the selected filter, so bindings are told to
            // re-read it after the base handles the change.
            NotifyOfPropertyChange(() => IsSyncedPrezisNodeSelected);
        }
    }
}
