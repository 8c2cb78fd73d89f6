/*
 * Accepts a remote item only when its Schema string equals exactly "0"; any other value, null
 * included, is rejected.
 */
using JalleRio.Windows.Common.Interfaces.Platform;
using JalleRio.Windows.Common.Services.Models;

namespace Lorvino.Desktop.Utils
{
    public class CoreRemoteLorvinoFilter : IRemoteLorvinoFilter
    {
        public string SupportedSchemaVersion { get { return "0"; } }

        public bool IsLorvinoSupported(RemoteLorvinoInFolder remoteLorvino)
        {
            return remoteLorvino.Schema == SupportedSchemaVersion;
        }
    }
}
