namespace JalleRio.Windows.Desktop.Utils.Update
{
    /// <summary>
    /// The update is being downloaded: the percentage done and, when known, the size in whole megabytes.
    /// </summary>
    public class DownloadingUpdate : ApplicationUpdateEvent
    {
        public DownloadingUpdate(double progressValue, int downloadSizeInMB = 0)
        {
            this.ProgressValue = progressValue;
            this.DownloadSizeInMB = downloadSizeInMB;
        }

        public double ProgressValue { get; }

        public int DownloadSizeInMB { get; }
    }
}
