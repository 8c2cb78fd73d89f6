namespace JalleRio.Windows.Common.Services.Models
{
    /// <summary>
    /// How far a file download has got.
    /// </summary>
    public class DownloadProgress
    {
        public DownloadProgress(double progressValue, long? totalFileSizeInBytes)
        {
            this.ProgressValue = progressValue;
            this.TotalFileSizeInBytes = totalFileSizeInBytes;
        }

        /// <summary>
        /// The percentage downloaded.
        /// </summary>
        public double ProgressValue { get; }

        /// <summary>
        /// Null when the size is not known.
        /// </summary>
        public long? TotalFileSizeInBytes { get; }
    }
}
