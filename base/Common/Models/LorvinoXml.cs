namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// The content XML of a presentation with the revision it belongs to and its hash.
    /// </summary>
    public class LorvinoXml
    {
        public LorvinoXml(string xml, uint revision, string hash)
        {
            Xml = xml;
            Revision = revision;
            Hash = hash;
        }

        public string Xml { get; }

        public uint Revision { get; }

        public string Hash { get; }
    }
}
