using System.ComponentModel.Composition;
using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Interfaces.Lorvino
{
    /// <summary>
    /// Takes what the online service tells of a presentation into its local descriptor.
    /// </summary>
    [InheritedExport]
    public interface IRemoteLorvinoProcessor
    {
        void UpdateLorvinoDescriptor(RemoteLorvino remoteLorvino, LorvinoDescriptor lorvinoDescriptor);
    }
}
