/*
 * Holds an export's progress state and percentage as two settable properties, each raising
 * PropertyChanged only when its value changes; nothing here checks the percentage's range or ties
 * it to the state.
 */
using Caliburn.Micro;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus;

namespace JalleRio.Windows.Core.ViewModels.LorvinoStatus
{
    public class ExportStatusViewModel : PropertyChangedBase, IExportStatusViewModel
    {
        private FunctionalityProgressState exportState;
        private double progressPercentage;

        public FunctionalityProgressState ExportState
        {
            get { return this.exportState; }
            set { Set(ref this.exportState, value); }
        }

        public double ProgressPercentage
        {
            get { return this.progressPercentage; }
            set { Set(ref this.progressPercentage, value); }
        }
    }
}
