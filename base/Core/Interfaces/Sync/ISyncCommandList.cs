using System;
using System.ComponentModel.Composition;
using System.Reactive;
using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Core.Interfaces.Sync
{
    /// <summary>
    /// The queue of sync commands waiting to run, one at a time.
    /// </summary>
    [InheritedExport]
    public interface ISyncCommandList
    {
        /// <summary>
        /// Fires after a command was queued.
        /// </summary>
        IObservable<Unit> CommandAdded { get; }

        void Add(ISyncCommand command);

        /// <summary>
        /// Queues the command first, in place of any command queued for the same presentation.
        /// </summary>
        void AddPriority(ISyncCommand command);

        /// <summary>
        /// Whether a command of the presentation is queued or was the last one taken.
        /// </summary>
        bool Contains(Lid lid);

        /// <summary>
        /// Takes the first command off the queue; null when it is empty.
        /// </summary>
        ISyncCommand TakeNext();

        void Remove(Lid lid);

        void Clear();
    }
}
