using System;
using System.Linq;
using System.Reactive.Subjects;
using Caliburn.Micro;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Logging.Interfaces;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Platform;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Core.ViewModels.RecentLorvinoList.Filter.Enum;

namespace JalleRio.Windows.Core.ViewModels.Filter
{
    /// <summary>
    /// The sidebar's filters of the synced presentations: the base filters and one entry per
    /// folder of the folder store. Choosing the new folder entry makes a folder and chooses it.
    /// </summary>
    public abstract class LorvinoFilterListViewModel : BindableCollection<ILorvinoFilterViewModel>, ILorvinoFilterListViewModel
    {
        private readonly IFolderStore folderStore;
        private readonly I18n i18n;
        private readonly Subject<ILorvinoFilterViewModel> selectedFilterChanged = new Subject<ILorvinoFilterViewModel>();
        private ILorvinoFilterViewModel selectedFilter;

        /// <summary>
        /// The localization manager, logging, dialog displayer, connection checker and scheduler
        /// are taken for the products' filter lists; the framework's part needs none of them.
        /// </summary>
        protected LorvinoFilterListViewModel(IFolderStore folderStore,
                                             IAppDependentI18n appDependentI18n,
                                             ILocalizationManager localizationManager,
                                             IStructuredLogging structuredLogging,
                                             IDialogDisplayer dialogDisplayer,
                                             IConnectionHealthChecker connectionHealthChecker,
                                             IUserAuthenticator userAuthenticator,
                                             ISchedulerHelper schedulerHelper)
        {
            this.folderStore = folderStore;
            this.i18n = appDependentI18n.I18n;
            PredefinedFilters = new ILorvinoFilterViewModel[]
            {
                new LorvinoFilterViewModel(appDependentI18n.SyncedPrezisFilterName, LorvinoFilterType.All, LorvinoListView.SyncedPrezis),
                new LorvinoFilterViewModel(this.i18n.OwnedByMeFilterName, LorvinoFilterType.OwnedByMe, LorvinoListView.SyncedPrezis),
                new LorvinoFilterViewModel(this.i18n.SharedWithMeFilterName, LorvinoFilterType.SharedWithMe, LorvinoListView.SyncedPrezis)
            };

            AddRange(BaseFilters);
            AddFolders();

            this.folderStore.FolderAdded.Subscribe(folder => InsertFolder(new LorvinoFilterViewModelFolder(folder)));
            userAuthenticator.LoginStateChanged.Subscribe(isLoggedIn => ReloadFolders());
        }

        /// <summary>
        /// The same filters for the lifetime of the list, so a chosen one stays chosen.
        /// </summary>
        public ILorvinoFilterViewModel[] PredefinedFilters { get; }

        /// <summary>
        /// The entries besides the folders, in the order they are listed.
        /// </summary>
        public virtual ILorvinoFilterViewModel[] BaseFilters => PredefinedFilters;

        /// <summary>
        /// An entry that filters nothing is not kept chosen: the new folder entry makes a folder,
        /// which becomes the chosen filter, and a separator is ignored.
        /// </summary>
        public ILorvinoFilterViewModel SelectedFilter
        {
            get { return this.selectedFilter; }
            set
            {
                if (value != null && !value.IsSelectable)
                {
                    if (value.FilterType == LorvinoFilterType.NewFolder)
                    {
                        CreateFolder();
                    }

                    return;
                }

                if (ReferenceEquals(this.selectedFilter, value))
                {
                    return;
                }

                this.selectedFilter = value;
                NotifyOfPropertyChange(nameof(SelectedFilter));
                this.selectedFilterChanged.OnNext(value);
            }
        }

        public IObservable<ILorvinoFilterViewModel> SelectedFilterChanged => this.selectedFilterChanged;

        /// <summary>
        /// Adds the folder's entry after the others.
        /// </summary>
        protected virtual void InsertFolder(LorvinoFilterViewModelFolder folder)
        {
            Add(folder);
        }

        private void CreateFolder()
        {
            var folder = this.folderStore.CreateFolder(this.i18n.NewFolder);
            SelectedFilter = this.OfType<LorvinoFilterViewModelFolder>().FirstOrDefault(entry => entry.Fid == folder.Fid);
        }

        private void AddFolders()
        {
            foreach (var folder in this.folderStore.Folders)
            {
                InsertFolder(new LorvinoFilterViewModelFolder(folder));
            }
        }

        /// <summary>
        /// The folders are the signed-in user's, so they are listed again at each sign-in and
        /// sign-out; a chosen folder that is gone is no longer chosen.
        /// </summary>
        private void ReloadFolders()
        {
            foreach (var folderEntry in this.OfType<LorvinoFilterViewModelFolder>().ToList())
            {
                Remove(folderEntry);
            }

            AddFolders();
            if (this.selectedFilter is LorvinoFilterViewModelFolder && !Contains(this.selectedFilter))
            {
                SelectedFilter = null;
            }
        }
    }
}
