using System.ComponentModel.Composition;

namespace JalleRio.Windows.Core.Interfaces.Sync
{
    /// <summary>
    /// Looks at the online account at an interval and queues the syncs its changes need.
    /// </summary>
    [InheritedExport]
    public interface IPresentationStatusChecker
    {
        void Start(int intervalMs);

        void Stop();
    }
}
