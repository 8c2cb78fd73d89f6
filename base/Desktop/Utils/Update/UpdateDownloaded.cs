namespace JalleRio.Windows.Desktop.Utils.Update
{
    /// <summary>
    /// The update is downloaded and checked, ready to be installed.
    /// </summary>
    public class UpdateDownloaded<TUpdateInfo> : ApplicationUpdateEvent where TUpdateInfo : UpdateInfo
    {
        public UpdateDownloaded(TUpdateInfo updateInfo)
        {
            this.UpdateInfo = updateInfo;
        }

        public TUpdateInfo UpdateInfo { get; }
    }
}
