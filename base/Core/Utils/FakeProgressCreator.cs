/*
 * Builds each FakeProgress on the helper's timer scheduler, so callers give only the status, the
 * maximum and the step; disposing the result stops its ticks.
 */
using JalleRio.Windows.Common.Interfaces;
using JalleRio.Windows.Core.Interfaces;
using JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus;

namespace JalleRio.Windows.Core.Utils
{
    public class FakeProgressCreator : IFakeProgressCreator
    {
        private readonly ISchedulerHelper schedulerHelper;

        public FakeProgressCreator(ISchedulerHelper schedulerHelper)
        {
            this.schedulerHelper = schedulerHelper;
        }

        public IFakeProgress Create(ILorvinoStatusViewModel statusViewModel, int maximumPercentage, int percentagePerStep)
        {
            return new FakeProgress(statusViewModel, maximumPercentage, percentagePerStep, this.schedulerHelper.TimerScheduler);
        }
    }
}
