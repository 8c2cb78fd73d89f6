using System.ComponentModel.Composition;
using JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// Shows the imports running, one status each.
    /// </summary>
    [InheritedExport]
    public interface IImportStatusDisplayer
    {
        IImportStatusViewModel AddNewImportSessionStatusViewModel();

        void RemoveImportSession(IImportStatusViewModel importStatusViewModel);
    }
}
