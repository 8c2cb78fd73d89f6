/*
 * Queued commands live in a linked list under one lock. Add appends, AddPriority puts a command at
 * the front after dropping those queued for the same Lid, and TakeNext pops the head. Each add is
 * signalled through CommandAdded after the lock is released, so subscribers run without holding
 * it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reactive;
using System.Reactive.Subjects;
using JalleRio.Windows.Common.Models;
using JalleRio.Windows.Core.Interfaces.Sync;

namespace JalleRio.Windows.Core.Utils.Sync
{
    /// <summary>
    /// The queue of sync commands, kept in memory.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SyncCommandList : ISyncCommandList
    {
        private readonly LinkedList<ISyncCommand> commands = new LinkedList<ISyncCommand>();
        private readonly Subject<Unit> commandAdded = new Subject<Unit>();
        /// <summary>
        /// Stays set after its command finishes, until the next TakeNext (which sets null on an
        /// empty queue) or Clear. Until then, Contains still reports that Lid.
        /// </summary>
        private ISyncCommand lastTaken;

        public IObservable<Unit> CommandAdded => this.commandAdded;

        public void Add(ISyncCommand command)
        {
            lock (this.commands)
            {
                this.commands.AddLast(command);
            }

            this.commandAdded.OnNext(Unit.Default);
        }

        public void AddPriority(ISyncCommand command)
        {
            lock (this.commands)
            {
                // Example: the queue [A1, B, A2] plus priority command A3 for Lid A becomes [A3,
                // B].
                RemoveQueued(command.LorvinoDescriptor.Lid);
                this.commands.AddFirst(command);
            }

            this.commandAdded.OnNext(Unit.Default);
        }

        public bool Contains(Lid lid)
        {
            lock (this.commands)
            {
                // A Lid counts if it is queued or belongs to the last command taken, so
                // AddSyncCommandsAsync does not requeue a presentation that is syncing.
                return (this.lastTaken != null && this.lastTaken.LorvinoDescriptor.Lid == lid) || FindQueued(lid) != null;
            }
        }

        public ISyncCommand TakeNext()
        {
            lock (this.commands)
            {
                this.lastTaken = this.commands.First?.Value;
                if (this.lastTaken != null)
                {
                    this.commands.RemoveFirst();
                }

                return this.lastTaken;
            }
        }

        public void Remove(Lid lid)
        {
            lock (this.commands)
            {
                // Only queued commands are dropped. A command already taken is not affected and
                // stays in lastTaken.
                RemoveQueued(lid);
            }
        }

        public void Clear()
        {
            lock (this.commands)
            {
                this.commands.Clear();
                this.lastTaken = null;
            }
        }

        private void RemoveQueued(Lid lid)
        {
            // Each iteration rescans from the head, so removing n matches costs up to n full
            // scans. The loop ends when no match is left.
            for (var node = FindQueued(lid); node != null; node = FindQueued(lid))
            {
                this.commands.Remove(node);
            }
        }

        private LinkedListNode<ISyncCommand> FindQueued(Lid lid)
        {
            for (var node = this.commands.First; node != null; node = node.Next)
            {
                if (node.Value.LorvinoDescriptor.Lid == lid)
                {
                    return node;
                }
            }

            return null;
        }
    }
}
