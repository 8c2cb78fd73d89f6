/*
 * Shows the progress of an update check and download by observing a stream of
 * ApplicationUpdateEvent values. OnNext maps each recognized event onto Status, ProgressValue and
 * DownloadSizeInMB for binding. OnError switches to a failed status, and completion closes the
 * screen.
 */
using System;
using JalleRio.Windows.Core.ViewModels;
using JalleRio.Windows.Desktop.Utils.Update;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Models.Update;

namespace Lorvino.Desktop.ViewModels.Update
{
    public class DownloadUpdaterViewModel : ScreenBase, IDownloadUpdaterViewModel, IObserver<ApplicationUpdateEvent>
    {
        #region Fields

        private double progressValue;

        private int downloadSizeInMB;

        private CheckForUpdateStatus status;

        #endregion

        public DownloadUpdaterViewModel()
        {
        }
        
        /// <summary>
        /// This value is derived from Status, so the Status setter raises its change notification
        /// by hand.
        /// </summary>
        public bool IsProgressBarVisible =>
            Status == CheckForUpdateStatus.CheckingAppCast || Status == CheckForUpdateStatus.DownloadingUpdate;

        public double ProgressValue
        {
            get => this.progressValue;
            set
            {
                if (this.progressValue == value) return;
                this.progressValue = value;
                NotifyOfPropertyChange();
            }
        }

        public int DownloadSizeInMB
        {
            get => this.downloadSizeInMB;
            set
            {
                if (this.downloadSizeInMB == value) return;
                this.downloadSizeInMB = value;
                NotifyOfPropertyChange();
            }
        }

        public CheckForUpdateStatus Status
        {
            get => this.status;
            set
            {
                if (this.status == value) return;
                this.status = value;
                NotifyOfPropertyChange();
                // Needed because IsProgressBarVisible has no setter of its own. Without this line
                // the bar would not show or hide when Status changes.
                NotifyOfPropertyChange("IsProgressBarVisible");
            }
        }

        public void Close()
        {
            TryClose();
        }

        #region Observer

        public void OnNext(ApplicationUpdateEvent progress)
        {
            // Events of any other type are ignored and leave the current state as it is.
            switch (progress)
            {
                case CheckingForUpdate _:
                    Status = CheckForUpdateStatus.CheckingAppCast;
                    break;
                case DownloadingUpdate downloadingUpdate:
                    Status = CheckForUpdateStatus.DownloadingUpdate;
                    // Status is set before the progress values, so the view is already in download
                    // mode when the figures arrive.
                    ProgressValue = downloadingUpdate.ProgressValue;
                    DownloadSizeInMB = downloadingUpdate.DownloadSizeInMB;
                    break;
            }
        }

        public void OnError(Exception error)
        {
            // Unlike OnCompleted, this does not close the screen, so the failed status stays
            // visible.
            Status = CheckForUpdateStatus.DownloadFailed;
        }

        public void OnCompleted()
        {
            TryClose();
        }

        #endregion
    }
}
