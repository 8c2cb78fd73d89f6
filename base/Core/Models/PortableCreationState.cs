namespace JalleRio.Windows.Core.Models
{
    /// <summary>
    /// What the steps of making one portable package share: its arguments, the folder the package's content is
    /// gathered in, and the content XML once converted.
    /// </summary>
    public class PortableCreationState
    {
        public PortableCreationState(PortableCreationArgs creationArgs, string contentFolder)
        {
            CreationArgs = creationArgs;
            ContentFolder = contentFolder;
        }

        public PortableCreationArgs CreationArgs { get; }

        public string ContentFolder { get; }

        public string ConvertedLorvinoXml { get; set; }
    }
}
