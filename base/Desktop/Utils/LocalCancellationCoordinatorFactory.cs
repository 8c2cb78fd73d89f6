/*
 * Creates a local cancellation coordinator for a given reason and registers it with the global
 * coordinator before handing it out, so the global one can cancel it later. The factory is shared,
 * so every coordinator it makes goes to the same global coordinator.
 */
using System.ComponentModel.Composition;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.Utils;

namespace JalleRio.Windows.Desktop.Utils
{
    /// <summary>
    /// Hands out local cancellation coordinators and registers them with the global coordinator that cancels them.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class LocalCancellationCoordinatorFactory : ILocalCancellationCoordinatorFactory
    {
        private readonly GlobalCancellationCoordinator globalCancellationCoordinator;

        public LocalCancellationCoordinatorFactory(IGlobalCancellationCoordinator globalCancellationCoordinator)
        {
            // The cast requires the injected implementation to be GlobalCancellationCoordinator,
            // because Register is called on that class. Any other implementation throws
            // InvalidCastException here.
            this.globalCancellationCoordinator = (GlobalCancellationCoordinator)globalCancellationCoordinator;
        }

        public ILocalCancellationCoordinator GetLocalCancellationCoordinator(CancellationReason reason)
        {
            var coordinator = new LocalCancellationCoordinator(reason);
            this.globalCancellationCoordinator.Register(coordinator);
            return coordinator;
        }
    }
}
