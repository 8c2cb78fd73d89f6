namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// Presentation XML rewritten for a portable package, with the media it names.
    /// </summary>
    public class ConvertToPezCompatibleResult
    {
        public ConvertToPezCompatibleResult(string xml, UploadMediaEntity[] mediaEntities)
        {
            Xml = xml;
            MediaEntities = mediaEntities ?? new UploadMediaEntity[0];
        }

        public string Xml { get; }

        public UploadMediaEntity[] MediaEntities { get; }
    }
}
