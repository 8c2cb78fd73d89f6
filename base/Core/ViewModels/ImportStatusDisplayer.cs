/*
 * Keeps import statuses in one bindable collection shared across the composition container; each
 * new status goes to the front, and the caller removes it by reference.
 */
using System.ComponentModel.Composition;
using Caliburn.Micro;
using JalleRio.Windows.Core.ViewModels.Interfaces;
using JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus;
using JalleRio.Windows.Core.ViewModels.LorvinoStatus;

namespace JalleRio.Windows.Core.ViewModels
{
    /// <summary>
    /// Keeps the statuses of the imports, newest first, for the home screen to show.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ImportStatusDisplayer : IImportStatusDisplayer
    {
        public BindableCollection<IImportStatusViewModel> ImportSessions { get; } = new BindableCollection<IImportStatusViewModel>();

        public IImportStatusViewModel AddNewImportSessionStatusViewModel()
        {
            var importStatusViewModel = new ImportStatusViewModel();
            // Inserting at index 0 keeps the newest import first in the bound list.
            ImportSessions.Insert(0, importStatusViewModel);
            return importStatusViewModel;
        }

        public void RemoveImportSession(IImportStatusViewModel importStatusViewModel)
        {
            // A status not in the collection is ignored; only its first occurrence is removed.
            ImportSessions.Remove(importStatusViewModel);
        }
    }
}
