/*
 * Tracks local cancellation coordinators, each tagged with a reason, and cancels those matching
 * the reason given to Cancel. An exit reason cancels every tracked one and marks the application
 * as exiting, so later registrations are cancelled at once. A lock guards the list and the flag,
 * and the coordinators' own Cancel calls run after it is released.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Utils;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Cancels the local coordinators handed out for a cancellation reason; leaving the application cancels them all.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class GlobalCancellationCoordinator : IGlobalCancellationCoordinator
    {
        private readonly object syncRoot = new object();
        private readonly List<LocalCancellationCoordinator> coordinators = new List<LocalCancellationCoordinator>();
        /// <summary>
        /// Once set by an exit reason it is never cleared, so every later Register cancels at once.
        /// </summary>
        private bool isExiting;

        public void Cancel(CancellationReason reason)
        {
            bool cancelAll = IsExitReason(reason);
            List<LocalCancellationCoordinator> toCancel;
            lock (this.syncRoot)
            {
                if (cancelAll)
                {
                    this.isExiting = true;
                }

                // Cancelled coordinators are removed, so a second Cancel with the same reason does
                // not reach them again.
                toCancel = this.coordinators.FindAll(coordinator => cancelAll || coordinator.Reason == reason);
                this.coordinators.RemoveAll(coordinator => cancelAll || coordinator.Reason == reason);
            }

            foreach (var coordinator in toCancel)
            {
                coordinator.Cancel();
            }
        }

        /// <summary>
        /// Tracks a coordinator so Cancel reaches it; once the application is exiting it is cancelled at once.
        /// </summary>
        public void Register(LocalCancellationCoordinator coordinator)
        {
            if (coordinator == null)
            {
                return;
            }

            bool cancelNow;
            lock (this.syncRoot)
            {
                // Read under the lock, so a registration racing an exit is either listed before
                // the exit's snapshot or cancelled here.
                cancelNow = this.isExiting;
                if (!cancelNow)
                {
                    this.coordinators.Add(coordinator);
                }
            }

            if (cancelNow)
            {
                coordinator.Cancel();
            }
        }

        private static bool IsExitReason(CancellationReason reason)
        {
            return reason == CancellationReason.ApplicationExit || reason == CancellationReason.AppClosing;
        }
    }
}
