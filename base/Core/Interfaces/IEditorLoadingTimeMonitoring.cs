using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces
{
    /// <summary>
    /// Measures how long the editor takes to load a presentation.
    /// </summary>
    [InheritedExport]
    public interface IEditorLoadingTimeMonitoring
    {
    }
}
