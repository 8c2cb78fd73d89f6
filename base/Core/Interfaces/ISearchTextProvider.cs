using System;
using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// The text the user searches the home screen's list for.
    /// </summary>
    [InheritedExport]
    public interface ISearchTextProvider
    {
        /// <summary>
        /// Empty when the user searches for nothing.
        /// </summary>
        string SearchText { get; set; }

        /// <summary>
        /// The search text each time it changes.
        /// </summary>
        IObservable<string> SearchTextChanged { get; }
    }
}
