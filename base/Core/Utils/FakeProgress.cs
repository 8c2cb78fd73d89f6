/*
 * Raises a status view model's progress on a timer while slower work runs: each tick that is not
 * paused adds the step, capped at the maximum, and Dispose stops the ticks.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus;

namespace JalleRio.Windows.Core.Utils
{
    /// <summary>
    /// Adds a step to the status's progress each second, while not paused, until the maximum is reached.
    /// </summary>
    public class FakeProgress : IFakeProgress
    {
        private static readonly TimeSpan StepInterval = TimeSpan.FromSeconds(1);

        private readonly IDisposable ticks;
        private volatile bool isPaused;

        public FakeProgress(ILorvinoStatusViewModel statusViewModel, int maximumPercentage, int percentagePerStep, IScheduler scheduler)
        {
            // With maximum 90 and step 9, progress goes 0, 9, and so on up to 90 in ten ticks;
            // from 85 one tick gives 90, and later ticks are filtered out until Dispose.
            this.ticks = Observable.Interval(StepInterval, scheduler)
                                   .Where(tick => !this.isPaused && statusViewModel.ProgressPercentage < maximumPercentage)
                                   .Subscribe(tick => statusViewModel.ProgressPercentage = Math.Min(maximumPercentage, statusViewModel.ProgressPercentage + percentagePerStep));
        }

        public void Pause()
        {
            this.isPaused = true;
        }

        public void Resume()
        {
            this.isPaused = false;
        }

        public void Dispose()
        {
            this.ticks.Dispose();
        }
    }
}
