namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// Kind of presentation object a media file belongs to.
    /// </summary>
    public enum MediaType
    {
        Image,
        Video,
        Sound,
        Audio = Sound,
        Logo
    }
}
