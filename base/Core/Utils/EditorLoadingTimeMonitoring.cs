using JalleRio.Windows.Core.Interfaces;

namespace JalleRio.Windows.Core.Utils
{
    /// <summary>
    /// Measures how long the editor takes to load a presentation.
    /// </summary>
    public class EditorLoadingTimeMonitoring : IEditorLoadingTimeMonitoring
    {
    }
}
