using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// Shows how many presentations stay on this machine only.
    /// </summary>
    [InheritedExport]
    public interface ILocalLorvinoCountDisplayer
    {
        int LocalLorvinoCount { get; set; }
    }
}
