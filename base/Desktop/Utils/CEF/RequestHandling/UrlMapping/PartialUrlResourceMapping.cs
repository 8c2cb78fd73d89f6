namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping
{
    /// <summary>
    /// Answers the requests whose URL contains the text with a resource.
    /// </summary>
    public class PartialUrlResourceMapping : UrlMappingBase
    {
        public PartialUrlResourceMapping(string urlPart, string resourceName, ResourceType resourceType = ResourceType.Asset)
            : base(MatchUrlPart(urlPart), RespondWithResource(resourceName, resourceType))
        {
        }
    }
}
