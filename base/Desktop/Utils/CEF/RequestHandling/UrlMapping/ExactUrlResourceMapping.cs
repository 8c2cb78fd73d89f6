namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping
{
    /// <summary>
    /// Answers the request for exactly this URL with a resource.
    /// </summary>
    public class ExactUrlResourceMapping : UrlMappingBase
    {
        public ExactUrlResourceMapping(string url, string resourceName, ResourceType resourceType = ResourceType.Asset)
            : base(MatchExactUrl(url), RespondWithResource(resourceName, resourceType))
        {
        }
    }
}
