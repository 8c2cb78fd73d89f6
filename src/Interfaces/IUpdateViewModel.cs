/*
 * The data and actions of the update prompt: the current and downloaded versions, the release
 * notes, and an observable of the user's choice.
 */
using System;
using Lorvino.Desktop.Models.Update;

namespace Lorvino.Desktop.Interfaces
{
    public interface IUpdateViewModel
    {
        Version CurrentVersion { get; }

        Version DownloadedUpdateVersion { get; }

        string ReleaseNotes { get; }

        IObservable<UpdateViewResult> DialogResult { get; }

        void RemindMeLater();

        void Update();
    }
}
