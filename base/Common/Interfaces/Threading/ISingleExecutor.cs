using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace JalleRio.Windows.Common.Interfaces.Threading
{
    /// <summary>
    /// Runs one operation at a time.
    /// </summary>
    [InheritedExport]
    public interface ISingleExecutor
    {
        /// <summary>
        /// Runs the operation once the operations given before have ended.
        /// </summary>
        Task ExecuteAsync(Func<Task> operation);

        Task<T> ExecuteAsync<T>(Func<Task<T>> operation);
    }
}
