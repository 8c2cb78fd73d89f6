/*
 * Keeps one export status per presentation key, made on first request and returned again
 * afterwards; the getter is created once and shared, so every caller sees the same status for a
 * presentation.
 */
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus;

namespace JalleRio.Windows.Core.ViewModels.LorvinoStatus
{
    /// <summary>
    /// One export status per presentation, made the first time it is asked for.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ExportStatusViewModelGetter : ILorvinoStatusViewModelGetter<IExportStatusViewModel, Lid>
    {
        private readonly ConcurrentDictionary<Lid, IExportStatusViewModel> statuses = new ConcurrentDictionary<Lid, IExportStatusViewModel>();

        public IExportStatusViewModel GetViewModel(Lid key)
        {
            // Under concurrent calls the factory may run more than once, but only one status is
            // stored and all callers get it.
            return this.statuses.GetOrAdd(key, lid => new ExportStatusViewModel());
        }
    }
}
