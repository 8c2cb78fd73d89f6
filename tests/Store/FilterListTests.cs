/*
 * Tests the folder filter list that StoreWorld builds. It checks the order of the entries, that
 * choosing the new-folder entry creates and selects a folder, that the separator cannot be
 * selected, and that a login-state change to false clears the selection.
 */
using System;
using System.Linq;
using JalleRio.Windows.Core.ViewModels.Filter;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Core.ViewModels.RecentLorvinoList.Filter.Enum;
using Xunit;

namespace Lorvino.Desktop.Tests.Store
{
    public class FilterListTests
    {
        [Fact]
        public void FoldersComeBeforeTheNewEntryTheSeparatorAndThePredefinedFilters()
        {
            using (var world = new StoreWorld())
            {
                world.Folders.CreateFolder("Lectures");
                var filters = world.CreateFilterList();

                // This folder is created after the list was built, so the list has to pick up
                // folders added later.
                world.Folders.CreateFolder("Talks");

                Assert.Equal(
                    new[] { LorvinoFilterType.Folder, LorvinoFilterType.Folder, LorvinoFilterType.NewFolder, LorvinoFilterType.Separator, LorvinoFilterType.All, LorvinoFilterType.OwnedByMe, LorvinoFilterType.SharedWithMe },
                    filters.Select(filter => filter.FilterType).ToArray());
                // Folder entries keep creation order.
                Assert.Equal(new[] { "Lectures", "Talks" }, filters.OfType<LorvinoFilterViewModelFolder>().Select(folder => folder.Name).ToArray());
                // The first predefined filter is named "Synced presentations".
                Assert.Equal("Synced presentations", filters.PredefinedFilters[0].Name);
            }
        }

        [Fact]
        public void ChoosingTheNewEntryMakesAFolderAndChoosesIt()
        {
            using (var world = new StoreWorld())
            {
                var filters = world.CreateFilterList();
                ILorvinoFilterViewModel chosen = null;
                // chosen holds the last filter published on SelectedFilterChanged.
                filters.SelectedFilterChanged.Subscribe(filter => chosen = filter);

                // Selecting the new-folder entry creates a folder rather than staying selected
                // itself.
                filters.SelectedFilter = filters.Single(filter => filter.FilterType == LorvinoFilterType.NewFolder);

                var folder = Assert.Single(world.Folders.Folders);
                Assert.Equal("New folder", folder.Name);
                // The selection moves to the new folder's entry, matched by Fid.
                Assert.Equal(folder.Fid, filters.SelectedFilter.Fid);
                Assert.Same(filters.SelectedFilter, chosen);
            }
        }

        [Fact]
        public void SeparatorCannotBeChosen()
        {
            using (var world = new StoreWorld())
            {
                var filters = world.CreateFilterList();
                var ownedByMe = filters.PredefinedFilters.Single(filter => filter.FilterType == LorvinoFilterType.OwnedByMe);
                filters.SelectedFilter = ownedByMe;

                // Trying to select the separator leaves the earlier selection in place.
                filters.SelectedFilter = filters.Single(filter => filter.FilterType == LorvinoFilterType.Separator);

                Assert.Same(ownedByMe, filters.SelectedFilter);
            }
        }

        [Fact]
        public void SigningOutDropsTheChosenFolder()
        {
            using (var world = new StoreWorld())
            {
                world.Folders.CreateFolder("Lectures");
                var filters = world.CreateFilterList();
                filters.SelectedFilter = filters.OfType<LorvinoFilterViewModelFolder>().Single();

                // Publishing false on LoginStateChanged signs the user out as far as the list is
                // concerned.
                world.LoginStateChanged.OnNext(false);

                Assert.Null(filters.SelectedFilter);
            }
        }
    }
}
