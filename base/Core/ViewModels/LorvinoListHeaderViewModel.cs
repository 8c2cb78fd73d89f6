/*
 * Keeps no search text of its own: the SearchText property reads and writes the search-text
 * provider directly, and a provider change is turned back into a SearchText change notice by the
 * constructor's subscription. Creating a presentation is handed straight to the new-presentation
 * creator, and the count displayer is only passed through for the view to bind.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// The bar above the list of presentations: the search box, the number of presentations and
    /// the button that makes a new one.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class LorvinoListHeaderViewModel : PropertyChangedBase
    {
        private readonly ISearchTextProvider searchTextProvider;
        private readonly INewLorvinoCreator newLorvinoCreator;

        public LorvinoListHeaderViewModel(ISearchTextProvider searchTextProvider, INewLorvinoCreator newLorvinoCreator, ILorvinoCountDisplayer lorvinoCountDisplayer)
        {
            this.searchTextProvider = searchTextProvider;
            this.newLorvinoCreator = newLorvinoCreator;
            LorvinoCountDisplayer = lorvinoCountDisplayer;

            this.searchTextProvider.SearchTextChanged.Subscribe(_ => NotifyOfPropertyChange(() => SearchText));
        }

        public string SearchText
        {
            get { return this.searchTextProvider.SearchText; }
            // The setter raises no change notice itself; the view learns of the new value only
            // through the SearchTextChanged subscription.
            set { this.searchTextProvider.SearchText = value; }
        }

        public ILorvinoCountDisplayer LorvinoCountDisplayer { get; }

        public void ClearSearch()
        {
            SearchText = string.Empty;
        }

        public Task CreateNewLorvino()
        {
            // The creator's task is returned unawaited, so its failure reaches whoever awaits this
            // call.
            return this.newLorvinoCreator.CreateNewLorvinoAsync();
        }
    }
}
