namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// A media entity read from a portable package, with the names its file has inside the package.
    /// </summary>
    public class PezMediaEntity : MediaEntity
    {
        /// <summary>
        /// Name of the media file inside the package.
        /// </summary>
        public string OriginalFileName { get; set; }

        /// <summary>
        /// Second name to try when no file has OriginalFileName.
        /// </summary>
        public string OriginalFileNameAlternate { get; set; }

        /// <summary>
        /// Name the file gets in the local media library.
        /// </summary>
        public string NewFileName => FileName;
    }
}
