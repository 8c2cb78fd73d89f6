/*
 * Supplies a dividing entry for the filter list, with an empty name and filed under the synced
 * node, that cannot be selected and lets no presentation through.
 */
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.RecentLorvinoList.Filter.Enum;

namespace JalleRio.Windows.Core.ViewModels.Filter
{
    /// <summary>
    /// A line between groups of entries; it filters nothing.
    /// </summary>
    public class LorvinoFilterViewModelSeparator : LorvinoFilterViewModel
    {
        public LorvinoFilterViewModelSeparator()
            : base(string.Empty, LorvinoFilterType.Separator, LorvinoListView.SyncedPrezis)
        {
        }

        public override bool IsSelectable => false;

        public override bool Matches(LorvinoDescriptor lorvinoDescriptor, UserId userId)
        {
            // Every descriptor is refused, so no presentation would show under this entry.
            return false;
        }
    }
}
