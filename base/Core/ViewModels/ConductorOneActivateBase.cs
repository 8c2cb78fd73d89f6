using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using JalleRio.Windows.Core.ViewModels.Interfaces;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// A view model that shows one of its pages at a time; the pages are named by the values of TPage.
    /// </summary>
    public abstract class ConductorOneActivateBase<TPage> : Conductor<IConductorItemViewModel>.Collection.OneActive
    {
        /// <summary>
        /// Makes the view model of the page the active one; the page shown before stays open.
        /// </summary>
        public Task ShowViewModel(TPage page)
        {
            return ActivateItemAsync(GetViewModels()[page], CancellationToken.None);
        }

        /// <summary>
        /// The view model shown for each page.
        /// </summary>
        protected abstract IDictionary<TPage, IConductorItemViewModel> GetViewModels();
    }
}
