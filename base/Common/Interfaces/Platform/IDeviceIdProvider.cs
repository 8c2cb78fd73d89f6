using System.ComponentModel.Composition;

namespace JalleRio.Windows.Common.Interfaces.Platform
{
    /// <summary>
    /// Identifies this machine across runs.
    /// </summary>
    [InheritedExport]
    public interface IDeviceIdProvider
    {
        string DeviceId { get; }
    }
}
