namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// A media file a presentation refers to: its URL, the URL form used to match copies of it, and
    /// the name of its file in the local media library.
    /// </summary>
    public class MediaEntity
    {
        public string Url { get; set; }

        /// <summary>
        /// The URL with the parts that vary between copies of the same media removed, so two
        /// references to one file compare equal.
        /// </summary>
        public string UnifiedUrl { get; set; }

        public string FileName { get; set; }

        public MediaState MediaState { get; set; }
    }
}
