using System;
using System.Threading;
using System.Threading.Tasks;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.Models.Sync;

namespace JalleRio.Windows.Core.Interfaces.Sync
{
    /// <summary>
    /// One sync of one presentation with the online account.
    /// </summary>
    public interface ISyncCommand
    {
        LorvinoDescriptor LorvinoDescriptor { get; }

        /// <summary>
        /// The token ExecuteAsync was given.
        /// </summary>
        CancellationToken CancellationToken { get; }

        /// <summary>
        /// The percentage done, from 0 to 100; completes when the command ends.
        /// </summary>
        IObservable<double> Progress { get; }

        /// <summary>
        /// Runs the sync once; failures end in the result, they are not thrown.
        /// </summary>
        Task<SyncResult> ExecuteAsync(CancellationToken cancellationToken);
    }
}
