/*
 * Loads the presentation descriptors from the store, hands them to the list view model, then
 * splits them into groups and writes each group's size to the local, synced and overall count
 * displayers. LoadingProgress is raised for the whole load and lowered in a finally block, so it
 * drops even when initializing the store or loading the list throws. Deleted synced descriptors
 * are counted nowhere. For example, 2 local and 5 non-local descriptors, one of them deleted and 3
 * owned by the user, give local 2, synced 4, owned 3, shared 1 and a total of 6.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// The home screen's main page: the header and the list of presentations. Loading the
    /// presentations also counts them for the count displayers.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class DefaultContentViewModel : ConductorItemBase, IDefaultContentViewModel
    {
        private readonly ILorvinoStore lorvinoStore;
        private readonly IPreferencesDataStorage preferencesDataStorage;
        private readonly ILorvinoCountDisplayer lorvinoCountDisplayer;
        private readonly ILocalLorvinoCountDisplayer localLorvinoCountDisplayer;
        private readonly ISyncedLorvinoCountDisplayer syncedLorvinoCountDisplayer;
        private bool loadingProgress;

        public DefaultContentViewModel(ILorvinoStore lorvinoStore,
                                       ILorvinoListViewModel lorvinoListViewModel,
                                       LorvinoListHeaderViewModel headerViewModel,
                                       IPreferencesDataStorage preferencesDataStorage,
                                       ILorvinoCountDisplayer lorvinoCountDisplayer,
                                       ILocalLorvinoCountDisplayer localLorvinoCountDisplayer,
                                       ISyncedLorvinoCountDisplayer syncedLorvinoCountDisplayer)
        {
            this.lorvinoStore = lorvinoStore;
            LorvinoListViewModel = lorvinoListViewModel;
            HeaderViewModel = headerViewModel;
            this.preferencesDataStorage = preferencesDataStorage;
            this.lorvinoCountDisplayer = lorvinoCountDisplayer;
            this.localLorvinoCountDisplayer = localLorvinoCountDisplayer;
            this.syncedLorvinoCountDisplayer = syncedLorvinoCountDisplayer;
        }

        public LorvinoListHeaderViewModel HeaderViewModel { get; }

        public ILorvinoListViewModel LorvinoListViewModel { get; }

        /// <summary>
        /// True while the presentations are being loaded.
        /// </summary>
        public bool LoadingProgress
        {
            get { return this.loadingProgress; }
            private set { Set(ref this.loadingProgress, value); }
        }

        public async Task LoadLorvinosAsync()
        {
            // Set raises the change notification only when the value actually changes.
            LoadingProgress = true;
            try
            {
                // The store is initialized before its descriptors are read, so the list and the
                // counts see the same loaded set.
                await this.lorvinoStore.Initialize();
                var lorvinoDescriptors = this.lorvinoStore.LorvinoDescriptors;
                LorvinoListViewModel.LoadLorvinoDescriptors(lorvinoDescriptors);

                // With no user account the id is null and is passed on as is.
                var userId = this.preferencesDataStorage.UserAccount?.UserId;
                // ToList runs the filter once; both the synced total and the owned count are taken
                // from this one list.
                var syncedDescriptors = lorvinoDescriptors.Where(descriptor => !descriptor.IsLocal() && !descriptor.IsDeleted).ToList();
                var ownedSyncedCount = syncedDescriptors.Count(descriptor => descriptor.IsOwnedBy(userId));
                // IsDeleted is not checked here, so deleted local descriptors are still counted as
                // local.
                this.localLorvinoCountDisplayer.LocalLorvinoCount = lorvinoDescriptors.Count(descriptor => descriptor.IsLocal());
                this.syncedLorvinoCountDisplayer.SyncedLorvinoCount = syncedDescriptors.Count;
                this.syncedLorvinoCountDisplayer.OwnedSyncedLorvinoCount = ownedSyncedCount;
                // Shared is derived as the remainder, so owned plus shared always equals the
                // synced count.
                this.syncedLorvinoCountDisplayer.SharedSyncedLorvinoCount = syncedDescriptors.Count - ownedSyncedCount;
                // The overall count is the local count just set plus the synced count.
                this.lorvinoCountDisplayer.NumberOfPrezis = this.localLorvinoCountDisplayer.LocalLorvinoCount + syncedDescriptors.Count;
            }
            finally
            {
                LoadingProgress = false;
            }
        }
    }
}
