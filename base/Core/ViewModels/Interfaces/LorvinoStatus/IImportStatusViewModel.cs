using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus
{
    /// <summary>
    /// The status of one file's import, shown in the list until the imported presentation takes its place.
    /// </summary>
    public interface IImportStatusViewModel : ILorvinoStatusViewModel
    {
        /// <summary>
        /// The imported presentation, once the import has succeeded.
        /// </summary>
        LorvinoDescriptor LorvinoDescriptor { get; set; }

        FunctionalityProgressState ImportState { get; set; }

        bool IsDisplayingSuccessAnimation { get; set; }

        bool IsSelected { get; set; }
    }
}
