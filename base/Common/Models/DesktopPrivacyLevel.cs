namespace JalleRio.Windows.Common.Models
{
    /// <summary>
    /// Privacy of a presentation as the desktop app keeps it: the online level, with public split
    /// by whether others may reuse the presentation.
    /// </summary>
    public enum DesktopPrivacyLevel
    {
        Private,
        Hidden,
        Public,
        PublicReusable
    }
}
