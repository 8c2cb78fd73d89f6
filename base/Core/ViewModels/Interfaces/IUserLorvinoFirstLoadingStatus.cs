using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// The text shown while the user's presentations load for the first time (null when none).
    /// </summary>
    [InheritedExport]
    public interface IUserLorvinoFirstLoadingStatus
    {
        string ProgressText { get; set; }
    }
}
