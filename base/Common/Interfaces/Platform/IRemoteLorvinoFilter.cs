using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Services.Models;

namespace JalleRio.Windows.Common.Interfaces.Platform
{
    /// <summary>
    /// Tells which presentations of the online account this program can handle.
    /// </summary>
    [InheritedExport]
    public interface IRemoteLorvinoFilter
    {
        /// <summary>
        /// The content schema this program writes and reads.
        /// </summary>
        string SupportedSchemaVersion { get; }

        bool IsLorvinoSupported(RemoteLorvinoInFolder remoteLorvino);
    }
}
