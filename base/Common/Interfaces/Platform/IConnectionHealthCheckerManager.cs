using System.ComponentModel.Composition;

namespace JalleRio.Windows.Common.Interfaces.Platform
{
    /// <summary>
    /// Runs the checks that keep the connection health checker's online state current.
    /// </summary>
    [InheritedExport]
    public interface IConnectionHealthCheckerManager
    {
        /// <summary>
        /// Starts checking the connection; the checker reports each change.
        /// </summary>
        void Start();
    }
}
