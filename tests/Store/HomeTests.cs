/*
 * Tests CoreHomeViewModel's sidebar, node selection and reset on sign-out over a StoreWorld. The
 * world supplies the authenticator, logging, store, filter provider, search, filter list and
 * preferences, and every other dependency is a StoreFake object. Each test shows the default
 * content page first, then selects filters or nodes and checks which node reports selected and
 * whether the sidebar is open.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Interfaces.Sync;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Core.ViewModels.RecentLorvinoList.Filter.Enum;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.ViewModels;
using Lorvino.Desktop.ViewModels.Interfaces;
using Xunit;

namespace Lorvino.Desktop.Tests.Store
{
    public class HomeTests
    {
        [Fact]
        public async Task ChoosingASyncedFilterShowsItAndOpeningTheSidebarUnselectsTheSyncedNode()
        {
            using (var world = new StoreWorld())
            {
                var home = CreateHome(world);
                // The default page is shown before any action, as every test here does.
                await home.ShowViewModel(HomePages.DefaultContentPage);
                var changes = new List<string>();
                // The property names raised are recorded so the test can check notifications, not
                // only values.
                home.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);

                // The cast reaches PredefinedFilters, whose first entry is the
                // synced-presentations filter.
                home.Filters.SelectedFilter = ((CoreLorvinoFilterListViewModel)home.Filters).PredefinedFilters[0];
                // Setting the selected filter also makes it the world's current filter.
                Assert.Same(home.Filters.SelectedFilter, world.FilterProvider.CurrentFilter);
                Assert.True(home.IsSyncedPrezisNodeSelected);

                // The list is cleared so only notifications raised by the toggle are checked.
                changes.Clear();
                home.ToggleSidebar();

                Assert.True(home.IsSidebarOpen);
                Assert.False(home.IsSyncedPrezisNodeSelected);
                // Opening the sidebar has to raise a change notification for the synced node, not
                // only change its value.
                Assert.Contains(nameof(CoreHomeViewModel.IsSyncedPrezisNodeSelected), changes);
            }
        }

        [Fact]
        public async Task ClickingTheSelectedLocalNodeTogglesTheSidebar()
        {
            using (var world = new StoreWorld())
            {
                var home = CreateHome(world);
                await home.ShowViewModel(HomePages.DefaultContentPage);
                var sidebarStates = new List<bool>();
                // sidebarStates records the sidebar values published by the observable.
                home.IsSidebarOpenObservable.Subscribe(sidebarStates.Add);

                // The first click only selects the local node and leaves the sidebar closed.
                home.LocalPrezisSelected();
                Assert.True(home.IsLocalPrezisNodeSelected);
                Assert.False(home.IsSidebarOpen);

                // A second click on the already selected node opens the sidebar, and the recorded
                // values end as false then true.
                home.LocalPrezisSelected();
                Assert.True(home.IsSidebarOpen);
                Assert.Equal(new[] { false, true }, sidebarStates);
            }
        }

        [Fact]
        public async Task SigningOutResetsFilterSearchAndSidebar()
        {
            using (var world = new StoreWorld())
            {
                var home = CreateHome(world);
                await home.ShowViewModel(HomePages.DefaultContentPage);
                home.SyncedPrezisSelected();
                home.ToggleSidebar();
                Assert.True(home.IsSidebarOpen);
                // The search text is set so its reset can be seen after sign-out.
                world.Search.SearchText = "budget";

                // Publishing false on LoginStateChanged signs the user out.
                world.LoginStateChanged.OnNext(false);

                Assert.False(home.IsSidebarOpen);
                Assert.Equal(string.Empty, world.Search.SearchText);
                Assert.Equal(LorvinoFilterType.All, world.FilterProvider.CurrentFilter.FilterType);
                // Sign-out resets the current filter to All, so the All node reports selected.
                Assert.True(home.IsAllPrezisNodeSelected);
            }
        }

        private static CoreHomeViewModel CreateHome(StoreWorld world)
        {
            // Each call builds a new store and filter list from the world, so each home view model
            // gets its own.
            return new CoreHomeViewModel(StoreFake.Of<IDefaultContentViewModel>(),
                                         world.UserAuthenticator,
                                         StoreFake.Of<IConnectionHealthChecker>(),
                                         world.Logging,
                                         StoreFake.Of<IUriNavigator>(),
                                         world.CreateStore(),
                                         StoreFake.Of<ILorvinoDescriptorSyncManager>(),
                                         world.FilterProvider,
                                         world.Search,
                                         world.CreateFilterList(),
                                         StoreFake.Of<ICoreDialogDisplayer>(),
                                         StoreFake.Of<ISettingsViewModel>(),
                                         world.Preferences,
                                         StoreFake.Of<IJoinPresentationViewModel>(),
                                         StoreFake.Of<ISyncManager>(),
                                         StoreFake.Of<IProductCapabilities>());
        }
    }
}
