using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Common.Interfaces.Threading;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Runs the operations given to it one after the other, in the order given. Each importer gets its own.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SingleExecutor : ISingleExecutor
    {
        private readonly SemaphoreSlim gate = new SemaphoreSlim(1, 1);

        public async Task ExecuteAsync(Func<Task> operation)
        {
            await this.gate.WaitAsync();
            try
            {
                await operation();
            }
            finally
            {
                this.gate.Release();
            }
        }

        public async Task<T> ExecuteAsync<T>(Func<Task<T>> operation)
        {
            await this.gate.WaitAsync();
            try
            {
                return await operation();
            }
            finally
            {
                this.gate.Release();
            }
        }
    }
}
