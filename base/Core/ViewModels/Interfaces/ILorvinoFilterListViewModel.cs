using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The filters of the home screen's sidebar: the folders, the new folder entry and the
    /// predefined filters.
    /// </summary>
    [InheritedExport]
    public interface ILorvinoFilterListViewModel : IReadOnlyList<ILorvinoFilterViewModel>
    {
        /// <summary>
        /// The selected filter; null when none is.
        /// </summary>
        ILorvinoFilterViewModel SelectedFilter { get; set; }

        /// <summary>
        /// The selected filter each time the selection changes, null when it is cleared.
        /// </summary>
        IObservable<ILorvinoFilterViewModel> SelectedFilterChanged { get; }
    }
}
