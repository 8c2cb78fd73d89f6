/*
 * A Caliburn screen that observes ApplicationUpdateEvent, so that update events can be pushed into
 * it. It shows the size, progress and status, and can be closed.
 */
using System;
using Caliburn.Micro;
using Lorvino.Desktop.Models.Update;
using JalleRio.Windows.Desktop.Interfaces;
using JalleRio.Windows.Desktop.Utils.Update;

namespace Lorvino.Desktop.Interfaces
{
    public interface IDownloadUpdaterViewModel : 
        IScreen,
        IObserver<ApplicationUpdateEvent>
    {
        int DownloadSizeInMB { get; set; }

        double ProgressValue { get; set; }

        CheckForUpdateStatus Status { get; set; }

        void Close();
    }
}
