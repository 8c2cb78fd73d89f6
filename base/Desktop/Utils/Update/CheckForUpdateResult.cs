namespace JalleRio.Windows.Desktop.Utils.Update
{
    /// <summary>
    /// What an update check found; the parameterless form says no update is available.
    /// </summary>
    public class CheckForUpdateResult
    {
        public CheckForUpdateResult()
        {
        }

        public CheckForUpdateResult(bool isUpdateAvailable, bool isUpdateDownloaded, UpdateInfo updateInfo)
        {
            this.IsUpdateAvailable = isUpdateAvailable;
            this.IsUpdateDownloaded = isUpdateDownloaded;
            this.UpdateInfo = updateInfo;
        }

        public bool IsUpdateAvailable { get; }

        /// <summary>
        /// The update found is already downloaded, so it only needs installing.
        /// </summary>
        public bool IsUpdateDownloaded { get; }

        public UpdateInfo UpdateInfo { get; }
    }
}
