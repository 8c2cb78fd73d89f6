using System;
using System.Reactive;
using System.Reactive.Subjects;
using JalleRio.Windows.Common.Models;

namespace JalleRio.Windows.Core.Models.Lorvino
{
    /// <summary>
    /// Run-time state of a presentation while it is open: co-editing, saving and the events the
    /// editor reacts to. None of it is stored.
    /// </summary>
    public class LorvinoState
    {
        private readonly Subject<LorvinoSaveState> saveStateStream = new Subject<LorvinoSaveState>();

        public LorvinoState()
        {
            LorvinoReloadNeeded = new Subject<Unit>();
            MediaUploaded = new Subject<UploadMediaEntity>();
        }

        public bool IsCoeditEnabled { get; set; }

        /// <summary>
        /// Whether the editor of this presentation is connected.
        /// </summary>
        public bool IsEditorOnline { get; set; }

        public bool IsCoeditEnabledAndOnline => IsCoeditEnabled && IsEditorOnline;

        /// <summary>
        /// When set, the next upload does not tell online viewers about the new version.
        /// </summary>
        public bool DoNotNotifyOnlineBrowsersAtNextUpload { get; set; }

        /// <summary>
        /// Set when a collaboration command asked for a save that has not happened yet.
        /// </summary>
        public bool SaveNeededByCollabCommand { get; set; }

        /// <summary>
        /// True after the editor reported unsaved changes, until it reports a save.
        /// </summary>
        public bool IsSaveNeeded { get; private set; }

        /// <summary>
        /// Every save state the editor reports, from the time of subscription on.
        /// </summary>
        public IObservable<LorvinoSaveState> SaveStateStream => saveStateStream;

        /// <summary>
        /// Fires when the open editor has to load the presentation again.
        /// </summary>
        public ISubject<Unit> LorvinoReloadNeeded { get; }

        /// <summary>
        /// Fires for each media file whose upload finished, so the editor can point to the
        /// uploaded copy.
        /// </summary>
        public ISubject<UploadMediaEntity> MediaUploaded { get; }

        public void SignalSaveStateChange(LorvinoSaveState saveState)
        {
            IsSaveNeeded = saveState == LorvinoSaveState.Dirty;
            saveStateStream.OnNext(saveState);
        }
    }
}
