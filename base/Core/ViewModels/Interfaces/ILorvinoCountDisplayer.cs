using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.ViewModels.Interfaces
{
    /// <summary>
    /// Shows how many presentations the user has.
    /// </summary>
    [InheritedExport]
    public interface ILorvinoCountDisplayer
    {
        int NumberOfPrezis { get; set; }
    }
}
