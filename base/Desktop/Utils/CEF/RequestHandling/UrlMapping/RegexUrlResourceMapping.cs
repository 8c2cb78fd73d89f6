namespace JalleRio.Windows.Desktop.Utils.CEF.RequestHandling.UrlMapping
{
    /// <summary>
    /// Answers the requests whose URL matches the pattern with a resource, its name filled from the capture groups ({0} is group 1).
    /// </summary>
    public class RegexUrlResourceMapping : UrlMappingBase
    {
        public RegexUrlResourceMapping(string pattern, string resourceName, ResourceType resourceType = ResourceType.Asset)
            : base(MatchUrlRegex(pattern), RespondWithResource(resourceName, resourceType))
        {
        }
    }
}
