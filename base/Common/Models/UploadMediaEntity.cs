namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// A media entity together with the presentation object that uses it, as collected from the
    /// presentation XML for upload.
    /// </summary>
    public class UploadMediaEntity : MediaEntity
    {
        /// <summary>
        /// Id of the object in the presentation XML that shows this media.
        /// </summary>
        public string ObjectId { get; set; }

        /// <summary>
        /// Id of the media resource on the server, or the file name inside a portable package.
        /// </summary>
        public string ResourceId { get; set; }

        public MediaType MediaType { get; set; }
    }
}
