using JalleRio.Windows.Core.Models.Enums;

namespace JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus
{
    /// <summary>
    /// The status of a presentation's export to a file.
    /// </summary>
    public interface IExportStatusViewModel : ILorvinoStatusViewModel
    {
        FunctionalityProgressState ExportState { get; set; }
    }
}
