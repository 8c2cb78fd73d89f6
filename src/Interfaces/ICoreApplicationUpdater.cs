/*
 * An updater contract for CoreUpdateInfo. It adds a settable appcast URL and, for each update, a
 * stored time of the last notification, which is saved as UTC.
 */
using Lorvino.Desktop.Models.Update;
using JalleRio.Windows.Desktop.Interfaces;
using System;
using System.ComponentModel.Composition;

namespace Lorvino.Desktop.Interfaces
{
    [InheritedExport]
    public interface ICoreApplicationUpdater : IApplicationUpdater<CoreUpdateInfo>
    {
        string AppCastUrl { get; set; }

        DateTime GetLastNotificationTime(CoreUpdateInfo updateInfo);

        void SaveNotificationTimeUtc(CoreUpdateInfo updateInfo, DateTime lastNotificationTimeUtc);
    }
}
