// Stand-in for the online service's health check (IHealthCheckService): a flag file in its folder takes it offline.
using System.IO;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Services.Interfaces;

namespace OnlineService
{
    /// <summary>
    /// The service answers unless a file named "offline" is in the stand-in's folder.
    /// </summary>
    public class HealthCheckService : IHealthCheckService
    {
        public const string OfflineFlagFileName = "offline";

        private readonly string root;

        public HealthCheckService()
        {
            this.root = OnlineServiceFolder.Root;
        }

        public Task<bool> PingAsync()
        {
            return Task.FromResult(!File.Exists(Path.Combine(this.root, OfflineFlagFileName)));
        }
    }
}
