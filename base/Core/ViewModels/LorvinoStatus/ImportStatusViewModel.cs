/*
 * Holds what the view shows of one import: its descriptor, progress state, percentage, selection
 * and whether the success animation runs. Each setter stores its value and raises PropertyChanged
 * only when it differs; no property updates another, so setting ImportState neither resets
 * ProgressPercentage nor clears IsDisplayingSuccessAnimation, and callers must keep them
 * consistent.
 */
using Caliburn.Micro;
using JalleRio.Windows.Core.Models.Enums;
using JalleRio.Windows.Core.Models.Lorvino;
using JalleRio.Windows.Core.ViewModels.Interfaces.LorvinoStatus;

namespace JalleRio.Windows.Core.ViewModels.LorvinoStatus
{
    public class ImportStatusViewModel : PropertyChangedBase, IImportStatusViewModel
    {
        /// <summary>
        /// Null until a caller sets it.
        /// </summary>
        private LorvinoDescriptor lorvinoDescriptor;
        private FunctionalityProgressState importState;
        private bool isDisplayingSuccessAnimation;
        private bool isSelected;
        private double progressPercentage;

        public LorvinoDescriptor LorvinoDescriptor
        {
            get { return this.lorvinoDescriptor; }
            set { Set(ref this.lorvinoDescriptor, value); }
        }

        public FunctionalityProgressState ImportState
        {
            get { return this.importState; }
            set { Set(ref this.importState, value); }
        }

        public bool IsDisplayingSuccessAnimation
        {
            get { return this.isDisplayingSuccessAnimation; }
            set { Set(ref this.isDisplayingSuccessAnimation, value); }
        }

        public bool IsSelected
        {
            get { return this.isSelected; }
            set { Set(ref this.isSelected, value); }
        }

        public double ProgressPercentage
        {
            get { return this.progressPercentage; }
            set { Set(ref this.progressPercentage, value); }
        }
    }
}
