namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// Presentation XML read from a portable package and rewritten for the local store, with the
    /// media it names and the sync values the package carried.
    /// </summary>
    public class ConvertFromPezCompatibleResult
    {
        public ConvertFromPezCompatibleResult(string xml, PezMediaEntity[] mediaEntities)
        {
            Xml = xml;
            MediaEntities = mediaEntities ?? new PezMediaEntity[0];
        }

        public string Xml { get; }

        public PezMediaEntity[] MediaEntities { get; }

        public Oid Oid { get; set; }

        public string Title { get; set; }

        public string Hash { get; set; }
    }
}
