namespace JalleRio.Windows.Common.Services.Models.ServiceRequestResults
{
    /// <summary>
    /// Whether a presentation is online, and the hash of its online content ("UNKNOWN" when the service has none).
    /// </summary>
    public class OnlineLorvinoXmlHashResult
    {
        public bool LorvinoExists { get; set; }

        public string Hash { get; set; }
    }
}
