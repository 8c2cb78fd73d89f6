using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Common.Utils;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// The home screen: the sidebar with the nodes (all, local and synced presentations) and the
    /// filters of the synced ones, and the page shown next to it (the list of presentations, or the
    /// settings). Each activation, that is each sign-in, loads the user's presentations.
    /// </summary>
    public abstract class HomeViewModel : ConductorOneActivateBase<HomePages>, IHomeViewModel
    {
        protected readonly IDictionary<HomePages, IConductorItemViewModel> viewModels;

        private readonly IDefaultContentViewModel defaultContentViewModel;
        private readonly ISettingsViewModel settingsViewModel;
        private readonly ILorvinoFilterProvider lorvinoFilterProvider;
        private readonly ISearchTextProvider searchTextProvider;
        private readonly ISyncManager syncManager;
        private readonly BehaviorSubject<bool> isSidebarOpenSubject = new BehaviorSubject<bool>(false);

        /// <summary>
        /// The logging, uri navigator, store, descriptor sync manager, preferences and product
        /// capabilities are taken for the products' home screens; the framework's part of
        /// the home screen needs none of them.
        /// </summary>
        protected HomeViewModel(IDefaultContentViewModel defaultContentViewModel,
                                IUserAuthenticator userAuthenticator,
                                IStructuredLogging structuredLogging,
                                IUriNavigator uriNavigator,
                                ILorvinoStore lorvinoStore,
                                ILorvinoDescriptorSyncManager lorvinoDescriptorSyncManager,
                                ILorvinoFilterProvider lorvinoFilterProvider,
                                ISearchTextProvider searchTextProvider,
                                ILorvinoFilterListViewModel lorvinoFilterListViewModel,
                                ISettingsViewModel settingsViewModel,
                                IPreferencesDataStorage preferencesDataStorage,
                                ISyncManager syncManager,
                                IProductCapabilities productCapabilities)
        {
            this.defaultContentViewModel = defaultContentViewModel;
            this.settingsViewModel = settingsViewModel;
            this.lorvinoFilterProvider = lorvinoFilterProvider;
            this.searchTextProvider = searchTextProvider;
            this.syncManager = syncManager;
            Filters = lorvinoFilterListViewModel;
            this.viewModels = new Dictionary<HomePages, IConductorItemViewModel>
            {
                { HomePages.DefaultContentPage, defaultContentViewModel },
                { HomePages.SettingsPage, settingsViewModel }
            };

            Filters.SelectedFilterChanged.Subscribe(HandleSelectedFilterChanged);
            this.lorvinoFilterProvider.CurrentFilterChanged.Subscribe(_ => NotifyNodeSelectionChanged());
            userAuthenticator.LoginStateChanged.Subscribe(isLoggedIn =>
            {
                if (!isLoggedIn)
                {
                    ResetForNextUser();
                }
            });
        }

        public ILorvinoFilterListViewModel Filters { get; }

        public IObservable<bool> IsSidebarOpenObservable => this.isSidebarOpenSubject;

        /// <summary>
        /// Whether the sidebar with the filters is open; it starts closed.
        /// </summary>
        public bool IsSidebarOpen
        {
            get { return this.isSidebarOpenSubject.Value; }
            private set
            {
                if (this.isSidebarOpenSubject.Value == value)
                {
                    return;
                }

                this.isSidebarOpenSubject.OnNext(value);
                NotifyOfPropertyChange(() => IsSidebarOpen);
                // The node selection of the products may depend on the sidebar too.
                NotifyNodeSelectionChanged();
            }
        }

        /// <summary>
        /// True while the list shows the synced presentations.
        /// </summary>
        public virtual bool IsSyncedPrezisNodeSelected => IsNodeSelected(LorvinoListView.SyncedPrezis);

        public virtual bool IsLocalPrezisNodeSelected => IsNodeSelected(LorvinoListView.LocalPrezis);

        public virtual bool IsAllPrezisNodeSelected => IsNodeSelected(LorvinoListView.LocalAndNonDeletedSyncedPrezis);

        public bool IsSettingsSelected => ActiveItem == this.settingsViewModel;

        /// <summary>
        /// The framework's home screen has no join page.
        /// </summary>
        public virtual bool IsJoinPresentationSelected => false;

        /// <summary>
        /// The framework's home screen offers no feedback.
        /// </summary>
        public virtual bool IsFeedbackVisible => false;

        public void ToggleSidebar()
        {
            IsSidebarOpen = !IsSidebarOpen;
        }

        public void CloseSidebar()
        {
            IsSidebarOpen = false;
        }

        public void AllPrezisSelected()
        {
            Filters.SelectedFilter = null;
            this.lorvinoFilterProvider.ShowAllPrezis();
            ShowDefaultContent();
        }

        public virtual void LocalPrezisSelected()
        {
            Filters.SelectedFilter = null;
            this.lorvinoFilterProvider.ShowLocalPrezis();
            ShowDefaultContent();
        }

        public virtual void SyncedPrezisSelected()
        {
            Filters.SelectedFilter = null;
            this.lorvinoFilterProvider.ShowSyncedPrezis();
            ShowDefaultContent();
        }

        public void ShowSettings()
        {
            ActivateViewModel(this.settingsViewModel);
        }

        protected override IDictionary<HomePages, IConductorItemViewModel> GetViewModels()
        {
            return this.viewModels;
        }

        protected void ActivateViewModel(IConductorItemViewModel viewModel)
        {
            ActivateItemAsync(viewModel, CancellationToken.None).Forget();
        }

        protected override void OnActivationProcessed(IConductorItemViewModel item, bool success)
        {
            base.OnActivationProcessed(item, success);
            if (success)
            {
                NotifyActivatedViewModelChanged();
            }
        }

        /// <summary>
        /// Raises the properties that depend on the page shown.
        /// </summary>
        protected virtual void NotifyActivatedViewModelChanged()
        {
            NotifyNodeSelectionChanged();
            NotifyOfPropertyChange(() => IsSettingsSelected);
        }

        /// <summary>
        /// A chosen filter is shown in the list; clearing the choice leaves the list as it is.
        /// </summary>
        protected virtual void HandleSelectedFilterChanged(ILorvinoFilterViewModel filter)
        {
            if (filter != null)
            {
                this.lorvinoFilterProvider.ShowFilter(filter);
                ShowDefaultContent();
            }
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            await base.OnActivatedAsync(cancellationToken);
            await ShowViewModel(HomePages.DefaultContentPage);
            await this.defaultContentViewModel.LoadLorvinosAsync();
            await this.syncManager.RestartProcessingAsync();
        }

        private void ShowDefaultContent()
        {
            if (ActiveItem != this.defaultContentViewModel)
            {
                ActivateViewModel(this.defaultContentViewModel);
            }
        }

        private bool IsNodeSelected(LorvinoListView lorvinoListView)
        {
            return ActiveItem == this.defaultContentViewModel && this.lorvinoFilterProvider.CurrentFilter?.LorvinoListView == lorvinoListView;
        }

        private void NotifyNodeSelectionChanged()
        {
            NotifyOfPropertyChange(() => IsAllPrezisNodeSelected);
            NotifyOfPropertyChange(() => IsLocalPrezisNodeSelected);
            NotifyOfPropertyChange(() => IsSyncedPrezisNodeSelected);
        }

        /// <summary>
        /// The sync of the user who left stops; the next user starts with all presentations shown, no
        /// search and the sidebar closed.
        /// </summary>
        private void ResetForNextUser()
        {
            this.syncManager.StopProcessing();
            CloseSidebar();
            Filters.SelectedFilter = null;
            this.searchTextProvider.SearchText = string.Empty;
            this.lorvinoFilterProvider.ShowAllPrezis();
        }
    }
}
