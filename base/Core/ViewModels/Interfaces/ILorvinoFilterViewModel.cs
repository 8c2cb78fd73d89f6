using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.RecentLorvinoList.Filter.Enum;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// One entry of the filter list: a filter of the presentations, or an entry that only looks
    /// like one (the new folder entry, a separator).
    /// </summary>
    public interface ILorvinoFilterViewModel
    {
        string Name { get; }

        LorvinoFilterType FilterType { get; }

        /// <summary>
        /// The node of the home screen the filter belongs to.
        /// </summary>
        LorvinoListView LorvinoListView { get; }

        /// <summary>
        /// The id of the folder a folder filter shows; null for the other filters.
        /// </summary>
        string Fid { get; }

        /// <summary>
        /// False for the entries that filter nothing.
        /// </summary>
        bool IsSelectable { get; }

        /// <summary>
        /// Whether the presentation is shown while this filter is on; userId is the signed-in user.
        /// </summary>
        bool Matches(LorvinoDescriptor lorvinoDescriptor, UserId userId);
    }
}
