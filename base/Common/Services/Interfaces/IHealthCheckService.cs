using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace JalleRio.Windows.Common.Services.Interfaces
{
    /// <summary>
    /// Asks the online service whether it can be reached.
    /// </summary>
    [InheritedExport]
    public interface IHealthCheckService
    {
        /// <summary>
        /// True when the service answered.
        /// </summary>
        Task<bool> PingAsync();
    }
}
