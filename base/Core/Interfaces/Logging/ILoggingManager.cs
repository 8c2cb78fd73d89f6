using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces.Logging
{
    /// <summary>
    /// Sets up the program's logs for a run.
    /// </summary>
    [InheritedExport]
    public interface ILoggingManager
    {
        /// <summary>
        /// Opens the logs of this run; the structured log's entries go under the given category.
        /// </summary>
        void Initialize(string logCategory);
    }
}
