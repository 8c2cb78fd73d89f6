using JalleRio.Windows.Common.Services.Models;
using JalleRio.Windows.Core.Interfaces.Lorvino;
using JalleRio.Windows.Core.Models.Lorvino;

namespace JalleRio.Windows.Core.Utils.Lorvino
{
    /// <summary>
    /// Records the online copy's version and last change in the descriptor; the local content and title stay.
    /// </summary>
    public class RemoteLorvinoProcessor : IRemoteLorvinoProcessor
    {
        public void UpdateLorvinoDescriptor(RemoteLorvino remoteLorvino, LorvinoDescriptor lorvinoDescriptor)
        {
            lorvinoDescriptor.OnlineVersion = remoteLorvino.Version;
            lorvinoDescriptor.LastModifiedAtOnline = remoteLorvino.LastModifiedAt;
        }
    }
}
