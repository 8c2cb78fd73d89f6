using System;
using System.ComponentModel.Composition;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// Knows which presentations the home screen's list shows: the node (all, local or synced) and
    /// the filter chosen in it.
    /// </summary>
    [InheritedExport]
    public interface ILorvinoFilterProvider
    {
        ILorvinoFilterViewModel CurrentFilter { get; }

        /// <summary>
        /// The current filter each time it changes.
        /// </summary>
        IObservable<ILorvinoFilterViewModel> CurrentFilterChanged { get; }

        /// <summary>
        /// Shows the local presentations together with the synced ones that are not deleted.
        /// </summary>
        void ShowAllPrezis();

        void ShowLocalPrezis();

        void ShowSyncedPrezis();

        /// <summary>
        /// Shows what the filter lets through; a filter that cannot be shown (a separator, the new
        /// folder entry) is ignored.
        /// </summary>
        void ShowFilter(ILorvinoFilterViewModel filter);
    }
}
