namespace JalleRio.Windows.Core.Models.Enums
{
    /// <summary>
    /// The states an editor window passes through. The editor state machine has a step for some of
    /// them, whose result is the next state; the editor stays in a state without a step.
    /// </summary>
    public enum EditorDisplayState
    {
        DetermineInitialState,

        /// <summary>
        /// The presentation's state alone does not tell how to open it.
        /// </summary>
        DecisionNeeded,
        StartDownloadingLorvino,
        Downloading,

        /// <summary>
        /// A read-only presentation whose newer online version is being fetched.
        /// </summary>
        UpdatingOnlineLorvino,
        OpenOfflineCopy,
        FetchingRemoteLorvino,
        ResolveConflict,

        /// <summary>
        /// The local changes cannot be uploaded because the online copy changed too.
        /// </summary>
        UploadConflict,

        /// <summary>
        /// Waits for the presentation's sync to finish before opening it.
        /// </summary>
        SyncPending,
        StartCoeditOfflineChangesUpload,
        UploadStarted,
        Loading,
        Loaded,
        Opened,

        /// <summary>
        /// The content changed under the open editor; the user is asked to reload it.
        /// </summary>
        ReloadNeeded,
        ErrorWhileReloadNeeded
    }
}
