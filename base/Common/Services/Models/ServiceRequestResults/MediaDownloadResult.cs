namespace JalleRio.Windows.Common.Services.Models.ServiceRequestResults
{
    /// <summary>
    /// A media download into a presentation's media library; its content is the saved file's path.
    /// </summary>
    public class MediaDownloadResult : ServiceRequestResult<string>
    {
    }
}
