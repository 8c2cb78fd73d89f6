/*
 * Holds one search text, shared by every importer through the Shared creation policy. A property
 * change and a stream value are raised only when the text really changes.
 */
using System;
using System.ComponentModel.Composition;
using System.Reactive.Subjects;
using Caliburn.Micro;
using JalleRio.Windows.Core.Interfaces;

namespace JalleRio.Windows.Core.Utils
{
    /// <summary>
    /// Holds the search text; null is kept as empty.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SearchTextProvider : PropertyChangedBase, ISearchTextProvider
    {
        private readonly Subject<string> searchTextChanged = new Subject<string>();
        private string searchText = string.Empty;

        public string SearchText
        {
            get { return this.searchText; }
            set
            {
                var newSearchText = value ?? string.Empty;
                // Equal text returns early. Setting the same string again, or null while the text
                // is empty, notifies no one.
                if (this.searchText == newSearchText)
                {
                    return;
                }

                this.searchText = newSearchText;
                // The property notification is raised before the stream value.
                NotifyOfPropertyChange(nameof(SearchText));
                this.searchTextChanged.OnNext(newSearchText);
            }
        }

        public IObservable<string> SearchTextChanged => this.searchTextChanged;
    }
}
