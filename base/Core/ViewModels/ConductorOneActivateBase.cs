using System;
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
            IConductorItemViewModel viewModel;
            var viewModels = GetViewModels();
            if (viewModels == null || !viewModels.TryGetValue(page, out viewModel) || viewModel == null)
            {
                throw new ArgumentException(string.Format("{0} has no view model for the page {1}.", GetType().Name, page), nameof(page));
            }

            return ActivateItemAsync(viewModel, CancellationToken.None);
        }

        /// <summary>
        /// The view model shown for each page.
        /// </summary>
        protected abstract IDictionary<TPage, IConductorItemViewModel> GetViewModels();
    }
}
