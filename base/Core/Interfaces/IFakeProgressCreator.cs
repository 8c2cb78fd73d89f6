using System.ComponentModel.Composition;
using JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus;

namespace JalleRio.Windows.Core.Interfaces
{
    [InheritedExport]
    public interface IFakeProgressCreator
    {
        /// <summary>
        /// Moves the status's progress on by the step every second, up to the maximum percentage.
        /// </summary>
        IFakeProgress Create(ILorvinoStatusViewModel statusViewModel, int maximumPercentage, int percentagePerStep);
    }
}
