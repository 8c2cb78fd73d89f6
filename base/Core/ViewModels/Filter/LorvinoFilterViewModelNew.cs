/*
 * The filter list's entry for making a folder. Its IsSelectable is false, so setting it as
 * LorvinoFilterListViewModel.SelectedFilter creates and selects a new folder rather than selecting
 * this entry, and it matches no presentation.
 */
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Localization;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.RecentLorvinoList.Filter.Enum;

namespace JalleRio.Windows.Core.ViewModels.Filter
{
    /// <summary>
    /// The entry that makes a new folder when it is chosen; it filters nothing.
    /// </summary>
    public class LorvinoFilterViewModelNew : LorvinoFilterViewModel
    {
        /// <summary>
        /// Created once for the type, since the constructor is given no text source to name the
        /// entry.
        /// </summary>
        private static readonly I18n Texts = new I18n();

        public LorvinoFilterViewModelNew()
            : base(Texts.NewFolder, LorvinoFilterType.NewFolder, LorvinoListView.SyncedPrezis)
        {
        }

        public override bool IsSelectable => false;

        public override bool Matches(LorvinoDescriptor lorvinoDescriptor, UserId userId)
        {
            return false;
        }
    }
}
