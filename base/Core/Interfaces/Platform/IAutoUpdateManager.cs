using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces.Platform
{
    /// <summary>
    /// Looks for updates of the program in the background and on demand.
    /// </summary>
    [InheritedExport]
    public interface IAutoUpdateManager
    {
        /// <summary>
        /// Starts the background checks on their schedule, when background updating is enabled.
        /// </summary>
        void StartScheduledUpdateChecks();
    }
}
