/*
 * Backs the dialog that offers an update, showing the installed and new versions with release
 * notes. It reports the user's choice through DialogResult. Each button pushes its result and then
 * closes the screen, and closing completes the stream.
 */
using System;
using System.Reactive.Subjects;
using Caliburn.Micro;
using JalleRio.Windows.Core.ViewModels;
using Lorvino.Desktop.Interfaces;
using Lorvino.Desktop.Models.Update;

namespace Lorvino.Desktop.ViewModels.Update
{
    public class UpdateViewModel : ScreenBase, IUpdateViewModel
    {
        private readonly ISubject<UpdateViewResult> dialogResult;

        public UpdateViewModel(CoreUpdateInfo updateInfo, string releaseNotes)
        {
            CurrentVersion = updateInfo.InstalledVersion;
            DownloadedUpdateVersion = updateInfo.UpdateVersion;
            ReleaseNotes = releaseNotes;

            this.dialogResult = new Subject<UpdateViewResult>();
        }

        public string ReleaseNotes { get; }

        public Version CurrentVersion { get; }

        public Version DownloadedUpdateVersion { get; }

        public IObservable<UpdateViewResult> DialogResult => this.dialogResult;

        /// <summary>
        /// The stream completes only on a real close, so a deactivation without closing keeps it
        /// open. Closing without pressing a button completes it with no value.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            if (close)
            {
                this.dialogResult.OnCompleted();
            }

            base.OnDeactivate(close);
        }

        #region Button actions

        public void RemindMeLater()
        {
            this.dialogResult.OnNext(UpdateViewResult.RemindMeLater);
            // OnNext runs before TryClose, so subscribers receive the choice before the completion
            // raised in OnDeactivate.
            TryClose();
        }

        public void Update()
        {
            this.dialogResult.OnNext(UpdateViewResult.Update);
            TryClose();
        }

        #endregion
    }
}
