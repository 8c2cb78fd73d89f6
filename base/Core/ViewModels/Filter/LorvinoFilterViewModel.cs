/*
 * Filters presentation descriptors in two steps: IsInNode first checks that a descriptor belongs
 * to the list view, then the filter type decides among those descriptors. Fid and IsSelectable are
 * virtual defaults that subclasses can override.
 */
using System;
using Caliburn.Micro;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Core.ViewModels.RecentLorvinoList.Filter.Enum;

namespace JalleRio.Windows.Core.ViewModels.Filter
{
    /// <summary>
    /// A filter of the presentations of one node: all of them, the user's own or those shared
    /// with the user.
    /// </summary>
    public class LorvinoFilterViewModel : PropertyChangedBase, ILorvinoFilterViewModel
    {
        public LorvinoFilterViewModel(string name, LorvinoFilterType filterType, LorvinoListView lorvinoListView)
        {
            // A null name becomes empty, so ToString and bound views never get null.
            Name = name ?? string.Empty;
            FilterType = filterType;
            LorvinoListView = lorvinoListView;
        }

        public string Name { get; }

        public LorvinoFilterType FilterType { get; }

        public LorvinoListView LorvinoListView { get; }

        public virtual string Fid => null;

        public virtual bool IsSelectable => true;

        /// <summary>
        /// A presentation without an owner counts as the signed-in user's own.
        /// </summary>
        public virtual bool Matches(LorvinoDescriptor lorvinoDescriptor, UserId userId)
        {
            // A null descriptor, or one outside the node, is rejected before the filter type is
            // looked at.
            if (lorvinoDescriptor == null || !IsInNode(lorvinoDescriptor))
            {
                return false;
            }

            switch (FilterType)
            {
                case LorvinoFilterType.All:
                    return true;
                case LorvinoFilterType.OwnedByMe:
                    return lorvinoDescriptor.IsOwnedBy(userId);
                case LorvinoFilterType.SharedWithMe:
                    // Within a node, OwnedByMe and SharedWithMe are complements, so together they
                    // cover the node.
                    return !lorvinoDescriptor.IsOwnedBy(userId);
                default:
                    // Any other filter type matches nothing.
                    return false;
            }
        }

        public override string ToString()
        {
            return Name;
        }

        protected bool IsInNode(LorvinoDescriptor lorvinoDescriptor)
        {
            switch (LorvinoListView)
            {
                case LorvinoListView.LocalPrezis:
                    return lorvinoDescriptor.IsLocal();
                case LorvinoListView.SyncedPrezis:
                    // Synced means not local and not deleted.
                    return !lorvinoDescriptor.IsLocal() && !lorvinoDescriptor.IsDeleted;
                case LorvinoListView.LocalAndNonDeletedSyncedPrezis:
                    // Local descriptors are kept even when deleted, and any non-deleted descriptor
                    // is kept too.
                    return lorvinoDescriptor.IsLocal() || !lorvinoDescriptor.IsDeleted;
                default:
                    // An unknown list view throws instead of returning false, so the exception
                    // reaches the caller of Matches.
                    throw new ArgumentOutOfRangeException(nameof(LorvinoListView));
            }
        }
    }
}
